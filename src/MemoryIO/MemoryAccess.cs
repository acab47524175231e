/*
 * Reads and writes embedded-controller RAM and runs SMBus transfers, either through port I/O over
 * a named-pipe client or through the WMI ACPI library's SMBus and data methods. The constructor
 * connects the pipe and sets bMIOSupportWMI20. The two RunSMBusCommandAndGetData overloads and
 * RunSMBusCommandAndGetPFAndOperationStatus check that flag first; the two slave-data methods
 * always use ports. A port access writes EC_Ram_Address to the EC_HIGH port and an offset to the
 * EC_LOW port, then reads or writes the EC_DATA port. CheckBackDoor picks which port triplet those
 * fields hold. Each transfer checks the bus is idle, loads its bytes, waits, checks completion,
 * then reads results.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;
using System.Text;
using Microsoft.Win32;
using MSIWMIACPI2;
using NamedPipeClientLib;

namespace MemoryIO
{
    /// <summary>
    /// Holds the chosen path and port numbers for one pipe connection. Every method runs
    /// synchronously and blocks in Thread.Sleep between steps. A port-path word read that times out
    /// spends about 440 ms in its poll alone, so callers should expect each call to take tenths of
    /// a second.
    /// </summary>
    public class MemoryAccess
    {
        private IntPtr hMod;
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate bool GetPortValType(uint PortAddr, uint* pPortVal, uint Size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool InitializeWinIoType();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool SetPortValType(uint PortAddr, uint PortVal, uint Size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool ShutdownWinIoType();
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string DllName);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string ProcName);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        private static extern bool FreeLibrary(IntPtr hModule);
        /// <summary>
        /// Created once in the constructor and shared by every WMI call in the class. Its major
        /// version decides bMIOSupportWMI20.
        /// </summary>
        WmiAcpiLib2 _wmiAcpiLib = null;
        /// <summary>
        /// EC_HIGH, EC_LOW and EC_DATA are port numbers kept as hex text and parsed by SetEC and
        /// GetEC on every access. They start as ports 0x34D, 0x34E and 0x34F, and CheckBackDoor may
        /// switch them to 0x4D, 0x4E and 0x4F. The slave-data methods use whatever these fields
        /// hold, even when WMI is in use and CheckBackDoor never probed them.
        /// </summary>
        public String EC_HIGH = "034D";
        public String EC_LOW = "034E";
        public String EC_DATA = "034F";
        /// <summary>
        /// Sent to the EC_HIGH port before each offset, so every EC RAM location used here is
        /// reached as high byte 0xF4 plus a low byte written to EC_LOW.
        /// </summary>
        public String EC_Ram_Address = "F4";
        /// <summary>
        /// Set only in the constructor. When true, the WMI-capable methods take their WMI branch
        /// and never touch the port triplet.
        /// </summary>
        public bool bMIOSupportWMI20 = false;

        /// <summary>
        /// The pipe connects first because every GetEC and SetEC call goes through
        /// NativeNamedPipeClient. The WMI library is then queried once, and a major version of 2 or
        /// more turns on the WMI branch for the life of the object.
        /// </summary>
        public MemoryAccess()
        {
            NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            _wmiAcpiLib = new WmiAcpiLib2();
            if (_wmiAcpiLib.WmiMajorVersion >= 2)
            {
                this.bMIOSupportWMI20 = true;
            }
        }

        /// <summary>
        /// Reads one byte through fixed ports 0x6C and 0x68 rather than the EC_* triplet. It writes
        /// 0x90 to port 0x6C, then the ECRAM address (hex text) to port 0x68, and reads the result
        /// back from port 0x68 as two hex digits. A 14 ms sleep follows each write before the next
        /// step.
        /// </summary>
        public String Read(String ECRAM)
        {
            // Select ECRAM page index
            String EC_6C = "6C";
            String EC_68 = "68";
            String EC_90 = "90";
            this.SetEC(EC_6C, EC_90);
            System.Threading.Thread.Sleep(14);
            this.SetEC(EC_68, ECRAM);
            System.Threading.Thread.Sleep(14);

            return this.GetEC(EC_68, " ");
        }
        /// <summary>
        /// Uses the same three-step order as Read, but sends 0x91 first, waits 51 ms between steps,
        /// and ends by writing Data to port 0x68 instead of reading it. ECRAM and Data are both hex
        /// text, so "1F" sends 0x1F.
        /// </summary>
        public void Write(String ECRAM, String Data)
        {
            // Select ECRAM page index
            String EC_6C = "6C";
            String EC_68 = "68";
            String EC_91 = "91";
            this.SetEC(EC_6C, EC_91);
            System.Threading.Thread.Sleep(51);
            this.SetEC(EC_68, ECRAM);
            System.Threading.Thread.Sleep(51);
            this.SetEC(EC_68, Data);
        }

        /// <summary>
        /// Returns the port value as two uppercase hex digits, so 0x05 comes back as "05". Callers
        /// that join several reads get two characters for each byte.
        /// </summary>
        public String GetEC(String IO1, String Data)
        {
            int iVal = 0;
            bool bOK;
            // Only the port number matters here, and it is parsed from hex text such as "34F". The
            // Data argument is never read. Callers parse the returned text back to a number with
            // AllowHexSpecifier.
            iVal = NativeNamedPipeClient.ReadPort(Convert.ToInt32(IO1, 16), out bOK);
            return iVal.ToString("X2");
        }

        /// <summary>
        /// Both strings are parsed as hex, as every caller passes them: "6C", "F9", "0B".
        /// </summary>
        public void SetEC(String IO, String ECRAM)
        {
            // Both values are parsed as base 16, so "24" sends 0x24 (36) and "16" sends 0x16 (22).
            // Text that is not valid hex makes Convert.ToInt32 throw a FormatException before
            // anything is written.
            NativeNamedPipeClient.WritePort(Convert.ToInt32(IO, 16), Convert.ToInt32(ECRAM, 16));
        }

        /// <summary>
        /// Chooses the port triplet for the port path and reports whether EC RAM answers. With WMI
        /// 2 it returns true at once and leaves the fields unchanged. Otherwise it tries the 0x34D
        /// triplet, then the 0x4D triplet, and stores the first one that answers in EC_HIGH, EC_LOW
        /// and EC_DATA. Port-path SMBus calls therefore depend on it having run first. False means
        /// both triplets returned only 0xFF bytes.
        /// </summary>
        public bool CheckBackDoor()
        {
            if (this.bMIOSupportWMI20)
            {
                return true;
            }
            // The probe writes through the triplet under test, because ReadECRam's parameters hide
            // the fields of the same name. The fields change only after a probe succeeds.
            if (this.ReadECRam("034D", "034E", "034F"))
            {
                this.EC_HIGH = "034D";
                this.EC_LOW = "034E";
                this.EC_DATA = "034F";
                return true;
            }
            else if (this.ReadECRam("4D", "4E", "4F"))
            {
                this.EC_HIGH = "4D";
                this.EC_LOW = "4E";
                this.EC_DATA = "4F";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the four EC RAM bytes at low offsets 0xA0 to 0xA3 (high byte EC_Ram_Address)
        /// through the given ports and joins their hex text. Four bytes of 0xFF give "FFFFFFFF",
        /// which counts as no response. Any other result, such as "00FF12FF", counts as a response.
        /// </summary>
        private bool ReadECRam(String EC_HIGH, String EC_LOW, String EC_DATA)
        {
            String BIOSDate = "";
            String EC_DD = " ";
            int EC_AA = 0xA0;
            int iEC_BB = 0x00;
            String EC_BB = " ";

            for (int i = 0; i < 4; i++)
            {
                iEC_BB = EC_AA + i;
                // Lowercase text is fine because SetEC parses either case. For example, i = 2
                // gives 0xA2 and the text "a2".
                EC_BB = iEC_BB.ToString("x2");

                SetEC(EC_HIGH, EC_Ram_Address);
                SetEC(EC_LOW, EC_BB);
                EC_DD = this.GetEC(EC_DATA, " ");
                BIOSDate += EC_DD;
            }
            // ToLower lets GetEC's uppercase output match the lowercase constant.
            if (BIOSDate.ToLower() == "ffffffff")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one SMBus word from the battery for the given command. On the WMI path the command
        /// string is parsed as hex. On the port path it is passed to SetEC, which parses it as hex
        /// too. Returns 0 when the bus is busy or the transfer times out, and -1 when the WMI
        /// completion status stays bad after the retries.
        /// </summary>
        public int RunSMBusCommandAndGetData(String byCommand)
        {

            // i counts restarts of the WMI sequence after a bad completion status. The port branch
            // returns on its first pass, so the loop repeats only on the WMI side.
            int i = 0;
            int status;
            while (true)
            {
                // Reset on every pass, so a status call that fails or throws reads as busy (1)
                // instead of keeping the last value.
                status = 0x1;

                if (this.bMIOSupportWMI20)
                {
                    byte Method_Index = 0;
                    byte[] InputValue = new byte[1];
                    byte[] OutputValue = new byte[32];
                    try
                    {
                        // Index 0 of Get_SMBUS returns the bus status in output byte 1. j runs
                        // from 1 to 9, so up to nine attempts are made. If none returns true,
                        // status stays 1 and the method returns 0 below. An exception ends the
                        // attempts and is ignored, with the same result.
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToInt32(OutputValue[1]);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // Nonzero means the bus is not idle, so nothing is loaded or sent.
                    if (status != 0)
                    {
                        return 0;
                    }


                    Method_Index = 0x02;
                    // Convert.ToByte sits outside any try, so byCommand that is not hex, or is
                    // above FF, throws to the caller. "0D" gives 13.
                    byte data = Convert.ToByte(byCommand, 16);
                    // Loading takes three Set_SMBUS calls: index 2 with 0x16 and the command,
                    // index 5 with 2, 2, 0, and index 0 with 0x09. The port branch writes the same
                    // 0x16, command and 9 to offsets 2, 3 and 0, also writing the start value
                    // last.
                    InputValue = new byte[2] { 0x16, data };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    Method_Index = 0x05;
                    InputValue = new byte[3] { 0x02, 0x02, 0x00 };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    Method_Index = 0x00;
                    InputValue = new byte[1] { 0x09 };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // Polls index 0 up to eleven times (whilecount 0 through 10) with no delay
                    // between calls, and stops as soon as it reads 0. A call that fails or throws
                    // still uses up one poll.
                    status = 1;
                    int whilecount = 0;
                    do
                    {
                        Method_Index = 0x00;
                        InputValue = new byte[1];
                        OutputValue = new byte[32];
                        try
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToInt32(OutputValue[1]);

                                if (status == 0)
                                {
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        whilecount++;

                    } while (whilecount <= 10);

                    // A status that is still nonzero after the polls is treated as a timeout. It
                    // returns 0 without a retry.
                    if (status != 0)
                    {
                        return 0;
                    }

                    Thread.Sleep(10);

                    // Index 1 holds the completion status. Only 0x80 or 0xC0 let the read
                    // continue. Anything else restarts the whole sequence from the idle check, up
                    // to three times (i = 0, 1, 2), so four attempts are made before -1 is
                    // returned.
                    Method_Index = 0x01;
                    InputValue = new byte[1];
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToInt32(OutputValue[1]);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    if ((status != 0x80) && (status != 0xC0))
                    {
                        if (i < 3)
                        {
                            i++;
                            continue;
                        }
                        return -1;
                    }


                    Thread.Sleep(10);

                    // The data block is fetched as two 16-byte halves, using index 3 for the first
                    // half and index 4 for the second. Only the first two bytes decide the
                    // result.
                    byte[] pData = new byte[32];
                    // InputValue still holds the single zero byte set for the index 1 read, and it
                    // is passed unchanged to both half reads.
                    Method_Index = 0x3;
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                // Output byte 0 is skipped, and bytes 1 to 16 fill pData[0] to
                                // pData[15]. If every attempt fails, that half stays zero, and a
                                // zero word is returned.
                                Array.Copy(OutputValue, 1, pData, 0, 16);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x04;
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                Array.Copy(OutputValue, 1, pData, 16, 16);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }



                    // The word is the first two bytes, low byte first, as on the port path. For
                    // example, bytes 10 0E give 0x0E10, which is 3600.
                    return pData[0] | (pData[1] << 8);
                }


                // Port path: offset 0 is written with 9 to start a transfer and is later polled
                // back to 0. A nonzero value before starting means the bus is busy, and 0 is
                // returned at once.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);

                if (status != 0)
                {
                    return 0;
                }


                // Loads offset 2 with 0x16, offset 3 with the command, offset 0x24 with 2, and
                // finally offset 0 with 9. EC_Ram_Address is sent to EC_HIGH again before each
                // offset, so each write pair is self-contained.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "2");
                this.SetEC(EC_DATA, "16");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "3");
                // byCommand goes through SetEC, so it must be hex text such as "0F".
                this.SetEC(EC_DATA, byCommand);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "24");
                this.SetEC(EC_DATA, "2");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                this.SetEC(EC_DATA, "9");

                status = 0;
                int count = 0;

                // Waits 40 ms before each check, for up to eleven checks (count 1 through 11).
                // That is about 440 ms before giving up.
                do
                {
                    System.Threading.Thread.Sleep(40);
                    count = count + 1;
                    this.SetEC(EC_HIGH, EC_Ram_Address);
                    this.SetEC(EC_LOW, "0");
                    status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                } while ((status != 0x00) && (count <= 10));

                if (status != 0)
                {
                    return 0;
                }


                // Offset 1 must read exactly 0x80 (128). Unlike the WMI branch, 0xC0 is not
                // accepted and there is no retry.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "1");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);

                if (status != 128)
                {
                    return 0;
                }


                // Offset 4 gives the low byte and offset 5 the high byte. For example, reads of
                // "2C" and "01" give 0x2C | (0x01 << 8) = 0x012C, which is 300.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "4");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                int iData = status;
                status = 0;
                // Only EC_LOW is written for offset 5. The high byte sent for offset 4 is not sent
                // again.
                this.SetEC(EC_LOW, "5");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier) << 8;

                return (iData | status);
            }
        }

        /// <summary>
        /// Runs two SMBus transfers and returns four bytes from the second, in the order index or
        /// offset 5, 4, 7, 6. The first transfer carries the command byte and start value 8. The
        /// second carries 0x23 and start value 0x0B. On both paths a control bit is raised before
        /// the transfers and lowered after them. Every failure returns four zeros, which look the
        /// same as a real all-zero result.
        /// </summary>
        public int[] RunSMBusCommandAndGetPFAndOperationStatus(String byCommand)
        {
            // i is shared by the outer loop and the inner second-transfer loop. Retries used on
            // the first transfer leave fewer for the second.
            int i = 0;
            int status;
            int[] retvalue;
            while (true)
            {
                status = 0x1;

                if (this.bMIOSupportWMI20)
                {
                    byte Method_Index = 0;
                    byte[] InputValue = new byte[1];
                    byte[] OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToInt32(OutputValue[1]);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // A busy bus returns four zeros before the control byte is touched, so nothing
                    // needs restoring.
                    if (status != 0)
                    {
                        return new int[4];
                    }

                    // Reads the control byte at 0xBF and sets bit 1 in it before the command is
                    // sent. The same bit is cleared again once the bytes have been read, or once a
                    // transfer has failed through its retries.
                    Method_Index = 0xBF;
                    InputValue = new byte[1];

                    int data1 = 0;
                    // If no Get_Data call succeeds, data1 stays 0 and the write below stores just
                    // 0x02. This loop has no try, so an exception from the library leaves the
                    // method.
                    for (int j = 1; j < 10; j++)
                    {
                        if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, Method_Index, InputValue, out OutputValue))
                        {
                            data1 = Convert.ToInt32(OutputValue[1]);
                            break;
                        }
                    }

                    Method_Index = 0xBF;
                    InputValue = new byte[1];
                    // OR with 0x2 sets bit 1 and keeps the other bits. A read of 0x41 is written
                    // back as 0x43.
                    data1 = data1 | 0x2;
                    InputValue[0] = Convert.ToByte(data1);
                    OutputValue = new byte[32];
                    try
                    {
                        _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                    }
                    catch (System.Exception)
                    {
                    }
                    // The 100 ms wait comes after the control write and before any SMBus setup.
                    System.Threading.Thread.Sleep(100);

                    Method_Index = 0x02;
                    byte data = Convert.ToByte(byCommand, 16);
                    // Index 2 gets 0x16 and 0 here, while the parsed command goes to Set_Data
                    // index 4 below. The port path writes the same values, 0 to offset 3 and the
                    // command to offset 4.
                    InputValue = new byte[2] { 0x16, 0x00 };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x04;
                    // Set_Data indexes 4 to 7 are each written once, with no retry loop and no
                    // result check: the command byte to 4 and zeros to 5, 6 and 7. The port path
                    // writes the same values to offsets 4 to 7.
                    InputValue = new byte[1] { data };
                    OutputValue = new byte[32];
                    try
                    {
                        _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x05;
                    InputValue = new byte[1] { 0 };
                    OutputValue = new byte[32];
                    try
                    {

                        _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x06;
                    InputValue = new byte[1] { 0 };
                    OutputValue = new byte[32];
                    try
                    {

                        _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x07;
                    InputValue = new byte[1] { 0 };
                    OutputValue = new byte[32];
                    try
                    {

                        _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x05;
                    // Index 5 gets 2, 2, 0, then index 0 gets 0x08 to start the transfer. No idle
                    // poll follows, only a fixed 100 ms wait before the completion status is read.
                    InputValue = new byte[3] { 0x02, 0x02, 0x00 };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    Method_Index = 0x00;
                    InputValue = new byte[1] { 0x08 };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    Thread.Sleep(100);

                    Method_Index = 0x01;
                    InputValue = new byte[1];
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToInt32(OutputValue[1]);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // A bad status restarts from the idle check. The restart re-reads 0xBF, which
                    // already has bit 1 set, and sets it again. After three restarts the bit is
                    // cleared and zeros are returned.
                    if ((status != 0x80) && (status != 0xC0))
                    {
                        if (i < 3)
                        {
                            i++;
                            continue;
                        }
                        // Clears bit 1 of the control byte again, as after a good read.
                        try
                        {
                            // data1 is the value read at the start of this pass with bit 1 set. &
                            // ~0x2 writes back only the other bits, so 0x43 becomes 0x41.
                            _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, 0xBF, new byte[1] { Convert.ToByte(data1 & ~0x2) }, out OutputValue);
                        }
                        catch (System.Exception)
                        {
                        }
                        return new int[4];
                    }

                    // ACPI BIOS READ //

                    while (true)
                    {
                        Method_Index = 0x02;
                        // Second transfer: index 2 gets 0x16 and 35. 35 is 0x23, the same byte the
                        // port path writes as "23" to offset 3.
                        InputValue = new byte[2] { 0x16, 35 };
                        OutputValue = new byte[32];
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                                {
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        Method_Index = 0x04;
                        InputValue = new byte[1] { 0 };
                        OutputValue = new byte[32];
                        try
                        {
                            _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                        }
                        catch (System.Exception)
                        {
                        }
                        Method_Index = 0x05;
                        InputValue = new byte[1] { 0 };
                        OutputValue = new byte[32];
                        try
                        {

                            _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                        }
                        catch (System.Exception)
                        {
                        }
                        Method_Index = 0x06;
                        InputValue = new byte[1] { 0 };
                        OutputValue = new byte[32];
                        try
                        {

                            _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                        }
                        catch (System.Exception)
                        {
                        }
                        Method_Index = 0x07;
                        InputValue = new byte[1] { 0 };
                        OutputValue = new byte[32];
                        try
                        {

                            _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                        }
                        catch (System.Exception)
                        {
                        }
                        Method_Index = 0x05;
                        // Index 5 gets 4, 2, 0 here, where the first transfer sent 2, 2, 0. The
                        // port path likewise writes 4 rather than 2 to offset 0x24.
                        InputValue = new byte[3] { 0x04, 0x02, 0x00 };
                        OutputValue = new byte[32];
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                                {
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        Thread.Sleep(10);

                        Method_Index = 0x00;
                        // 0x0B to index 0 starts the second transfer, just as "0B" to offset 0
                        // does on the port path. The 100 ms wait then stands in for an idle poll.
                        InputValue = new byte[1] { 0x0B };
                        OutputValue = new byte[32];
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                                {
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        Thread.Sleep(100);
                        Method_Index = 0x01;
                        InputValue = new byte[1];
                        OutputValue = new byte[32];
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                                {
                                    status = Convert.ToInt32(OutputValue[1]);
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        // The continue targets the inner while, so a retry repeats only this
                        // second transfer, not the first transfer or the control-byte step. It
                        // uses the same i as the outer loop, so both transfers share at most three
                        // retries.
                        if ((status != 0x80) && (status != 0xC0))
                        {
                            if (i < 3)
                            {
                                i++;
                                continue;
                            }
                            try
                            {
                                // Clearing uses data1 as read at the start of the pass, with bit 1
                                // set, so the other bits are written back unchanged.
                                _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, 0xBF, new byte[1] { Convert.ToByte(data1 & ~0x2) }, out OutputValue);
                            }
                            catch (System.Exception)
                            {
                            }
                            return new int[4];
                        }

                        Thread.Sleep(10);


                        // Reads Get_Data indexes 5, 4, 7 and 6 into PF1_Value, OPStage1_Value,
                        // PF2_Value and OPStage2_Value. status is reset to 0 before each read, so
                        // a read that never succeeds leaves 0 in that slot. An exception ends only
                        // the read it happens in.
                        byte Method_Index_PF1 = 0x05;
                        byte[] InputValue_PF1 = new byte[1];
                        byte[] OutputValue_PF1 = new byte[32];
                        int PF1_Value;
                        status = 0;
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                // For these reads, success is judged by output byte 0 equal to 1,
                                // not by the call's return value. If no attempt succeeds, the
                                // byte is 0.
                                _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, Method_Index_PF1, InputValue_PF1, out OutputValue_PF1);
                                if (OutputValue_PF1[0] == 1)
                                {
                                    status = Convert.ToInt32(OutputValue_PF1[1]);
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        PF1_Value = status;


                        byte Method_Index_OPStage1 = 0x04;
                        byte[] InputValue_OPStage1 = new byte[1];
                        byte[] OutputValue_OPStage1 = new byte[32];
                        int OPStage1_Value;
                        status = 0;
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, Method_Index_OPStage1, InputValue_OPStage1, out OutputValue_OPStage1);
                                if (OutputValue_OPStage1[0] == 1)
                                {
                                    status = Convert.ToInt32(OutputValue_OPStage1[1]);
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        OPStage1_Value = status;


                        byte Method_Index_PF2 = 0x07;
                        byte[] InputValue_PF2 = new byte[1];
                        byte[] OutputValue_PF2 = new byte[32];
                        int PF2_Value;
                        status = 0;
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, Method_Index_PF2, InputValue_PF2, out OutputValue_PF2);
                                if (OutputValue_PF2[0] == 1)
                                {
                                    status = Convert.ToInt32(OutputValue_PF2[1]);
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        PF2_Value = status;


                        byte Method_Index_OPStage2 = 0x06;
                        byte[] InputValue_OPStage2 = new byte[1];
                        byte[] OutputValue_OPStage2 = new byte[32];
                        int OPStage2_Value;
                        status = 0;
                        try
                        {
                            for (int j = 1; j < 10; j++)
                            {
                                _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, Method_Index_OPStage2, InputValue_OPStage2, out OutputValue_OPStage2);
                                if (OutputValue_OPStage2[0] == 1)
                                {
                                    status = Convert.ToInt32(OutputValue_OPStage2[1]);
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        OPStage2_Value = status;

                        // The array order is index 5, 4, 7, 6. The port branch reads offsets 5, 4,
                        // 7, 6 in the same order.
                        retvalue = new int[] { PF1_Value, OPStage1_Value, PF2_Value, OPStage2_Value };

                        // 0xBF is read fresh instead of reusing data1, then bit 1 is cleared, so
                        // 0x43 goes back as 0x41. If the read fails, data1 is 0 and the byte is
                        // written as 0. This read also has no try.
                        Method_Index = 0xBF;
                        InputValue = new byte[1];
                        data1 = 0;
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, Method_Index, InputValue, out OutputValue))
                            {
                                data1 = Convert.ToInt32(OutputValue[1]);
                                break;
                            }
                        }

                        Method_Index = 0xBF;
                        InputValue = new byte[1];
                        data1 = data1 & ~0x2;
                        InputValue[0] = Convert.ToByte(data1);
                        OutputValue = new byte[32];
                        try
                        {
                            _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, Method_Index, InputValue, out OutputValue);
                        }
                        catch (System.Exception)
                        {
                        }

                        // This return ends both loops. The inner while repeats only through the
                        // continue above.
                        return retvalue;
                    }
                }

                //WMI1

                this.SetEC(EC_HIGH, EC_Ram_Address);
                // Port path: a nonzero value at offset 0 means busy, and zeros are returned before
                // offset CF is changed.
                this.SetEC(EC_LOW, "0");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                if (status != 0)
                {
                    return new int[4];
                }


                // On the port path, offset CF plays the role of the WMI control byte: 10 is
                // written before the transfers and 0 after them, or after a failed one. Both values
                // are parsed as hex by SetEC.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "CF");
                this.SetEC(EC_DATA, "10");
                // A 100 ms wait separates raising CF from the first transfer, as the WMI side
                // waits after setting its control bit.
                System.Threading.Thread.Sleep(100);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                // First transfer: offset 2 gets 0x16, offset 3 gets 0, offset 4 gets the command,
                // offsets 5 to 7 get 0 and offset 0x24 gets 2. After 10 ms, 8 goes to offset 0.
                this.SetEC(EC_LOW, "2");
                this.SetEC(EC_DATA, "16");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "3");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "4");
                this.SetEC(EC_DATA, byCommand);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "5");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "6");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "7");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "24");
                this.SetEC(EC_DATA, "2");
                Thread.Sleep(10);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                this.SetEC(EC_DATA, "8");

                // Offset 0 is not polled here, unlike in the word read. A fixed 100 ms wait comes
                // before the completion check.
                Thread.Sleep(100);

                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "1");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                // Only 0x80 passes, with no retry. CF is set back to 0 before zeros are returned.
                if (status != 128)
                {
                    this.SetEC(EC_HIGH, EC_Ram_Address);
                    this.SetEC(EC_LOW, "CF");
                    this.SetEC(EC_DATA, "0");
                    return new int[4];
                }

                // Second transfer: 0x23 goes to offset 3, zeros to offsets 4 to 7, 4 to offset
                // 0x24, and then 0x0B to offset 0.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "2");
                this.SetEC(EC_DATA, "16");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "3");
                this.SetEC(EC_DATA, "23");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "4");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "5");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "6");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "7");
                this.SetEC(EC_DATA, "0");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "24");
                this.SetEC(EC_DATA, "4");
                Thread.Sleep(10);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                this.SetEC(EC_DATA, "0B");
                Thread.Sleep(100);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "1");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                if (status != 128)
                {
                    this.SetEC(EC_HIGH, EC_Ram_Address);
                    this.SetEC(EC_LOW, "CF");
                    this.SetEC(EC_DATA, "0");
                    return new int[4];
                }

                Thread.Sleep(10);

                // Offsets are read in the order 5, 4, 7, 6. Each GetEC result, such as "3A", is
                // parsed back to its value, 58.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "5");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                int BatterySecurityModeSetting_PF_Status_Byte1 = status;
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "4");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                int BatterySecurityModeSetting_OP_Status_Byte1 = status;
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "7");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                int BatterySecurityModeSetting_PF_Status_byte2 = status;
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "6");
                status = int.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
                int BatterySecurityModeSetting_OP_Status_byte2 = status;

                int[] BatterySecurityModeSetting = { BatterySecurityModeSetting_PF_Status_Byte1,
                BatterySecurityModeSetting_OP_Status_Byte1,
                BatterySecurityModeSetting_PF_Status_byte2,
                BatterySecurityModeSetting_OP_Status_byte2 };

                // CF is set back to 0 only after all four bytes have been read.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "CF");
                this.SetEC(EC_DATA, "0");
                return BatterySecurityModeSetting;
            }

        }

        /// <summary>
        /// Port-only word read. It writes a different protocol value than
        /// RunSMBusCommandAndGetData, and the result is built from offsets 4 (low byte) and 5 (high
        /// byte) in the same way. Returns 0 on a busy bus, a timeout or a bad status.
        /// </summary>
        public UInt32 RunSMBusCommandAndGetSlaveData(String byCommand)
        {

            // Always uses the port triplet, whatever bMIOSupportWMI20 says. A nonzero value at
            // offset 0 means busy.
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "0");
            UInt32 status = UInt32.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);

            if (status != 0)
            {
                return 0;
            }


            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "2");
            this.SetEC(EC_DATA, "16");
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "3");
            this.SetEC(EC_DATA, byCommand);
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "24");
            this.SetEC(EC_DATA, "2");
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "0");
            // 0x89 at offset 0 starts the transfer. The poll below waits for offset 0 to return to
            // 0, as in the word read.
            this.SetEC(EC_DATA, "89");

            status = 0;
            int count = 0;
            // Up to eleven checks, 40 ms apart, with the wait before each check.
            do
            {
                System.Threading.Thread.Sleep(40);
                count = count + 1;
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                status = UInt32.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
            } while ((status != 0x00) && (count <= 10));

            if (status != 0)
            {
                return 0;
            }


            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "1");
            status = UInt32.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);

            // Exactly 0x80 (128) is required. There is no retry and no second accepted value.
            if (status != 128)
            {
                return 0;
            }


            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "4");
            status = UInt32.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier);
            UInt32 iData = status;
            status = 0;
            // Offset 5 is selected by writing EC_LOW alone, and its value is shifted into bits 8
            // to 15. For example, "34" at offset 4 and "12" at offset 5 give 0x1234 (4660).
            this.SetEC(EC_LOW, "5");
            status = UInt32.Parse(GetEC(EC_DATA, " "), System.Globalization.NumberStyles.AllowHexSpecifier) << 8;


            return (iData | status);
        }

        /// <summary>
        /// Reads a text field. On the WMI path, the whole 32-byte block is decoded with the system
        /// ANSI code page and byteCount is ignored. On the port path, byteCount bytes are read from
        /// offset 4 upward. Returns "0" on a busy bus or a timeout, and "SMBUS error" when the WMI
        /// completion status stays bad after three retries.
        /// </summary>
        public String RunSMBusCommandAndGetData(String byCommand, int byteCount)
        {

            // i counts restarts of the WMI sequence. The port branch returns on its first pass.
            int i = 0;
            UInt32 status;
            String b;

            while (true)
            {
                status = 0x1;
                b = "";

                if (this.bMIOSupportWMI20)
                {
                    byte Method_Index = 0;
                    byte[] InputValue = new byte[1];
                    byte[] OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToUInt32(OutputValue[1]);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    if (status != 0)
                    {
                        return "0";
                    }

                    Method_Index = 0x02;
                    // The load steps match the word read except for the start value: 0x0B goes to
                    // index 0 instead of 0x09. Convert.ToByte throws outside any try if byCommand
                    // is not a hex byte.
                    byte data = Convert.ToByte(byCommand, 16);
                    InputValue = new byte[2] { 0x16, data };
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    Method_Index = 0x05;
                    InputValue = new Byte[3] { 0x02, 0x02, 0x00 };
                    OutputValue = new byte[32];

                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    Method_Index = 0x00;
                    InputValue = new byte[1] { 0x0B };
                    OutputValue = new byte[32];

                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    // Polls index 0 up to eleven times with no delay and stops at 0. A status
                    // still nonzero returns "0".
                    Method_Index = 0x00;
                    InputValue = new byte[1];
                    OutputValue = new byte[32];
                    status = 0x01;
                    int whilecount = 0;
                    do
                    {
                        InputValue = new byte[1];
                        OutputValue = new byte[32];
                        try
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToUInt32(OutputValue[1]);

                                if (status == 0)
                                {
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        whilecount++;

                    } while (whilecount <= 10);

                    if (status != 0)
                    {
                        return "0";
                    }

                    Thread.Sleep(10);

                    Method_Index = 0x01;
                    InputValue = new byte[1];
                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                status = Convert.ToUInt32(OutputValue[1]);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // A bad status restarts from the idle check up to three times, then returns
                    // "SMBUS error".
                    if ((status != 0x80) && (status != 0xC0))
                    {
                        if (i < 3)
                        {
                            i++;
                            continue;
                        }
                        return "SMBUS error";
                    }



                    Thread.Sleep(10);
                    // Both 16-byte halves fill pData from output bytes 1 to 16 of each call. A
                    // half whose reads all fail stays as zero bytes.
                    byte[] pData = new byte[32];
                    Method_Index = 0x3;

                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                Array.Copy(OutputValue, 1, pData, 0, 16);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    Method_Index = 0x04;

                    OutputValue = new byte[32];
                    try
                    {
                        for (int j = 1; j < 10; j++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_SMBUS, Method_Index, InputValue, out OutputValue))
                            {
                                Array.Copy(OutputValue, 1, pData, 16, 16);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    string OEMData = System.Text.Encoding.Default.GetString(pData);
                    // Trim removes white space at both ends. Zero bytes are not white space, so
                    // they stay in the returned string.
                    OEMData = OEMData.Trim();
                    return OEMData;

                }

                // Port path: the idle check, load and poll match the port branch of the word read,
                // but 0x0B goes to offset 0.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                b = GetEC(EC_DATA, " ");
                status = UInt32.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier);
                if (status != 0)
                {
                    return "0";
                }


                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "2");
                this.SetEC(EC_DATA, "16");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "3");
                this.SetEC(EC_DATA, byCommand);
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "24");
                this.SetEC(EC_DATA, "2");
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                // "0b" is hex for 11, and SetEC accepts lowercase.
                this.SetEC(EC_DATA, "0b");

                status = 0;
                int count = 0;
                do
                {
                    System.Threading.Thread.Sleep(40);
                    count = count + 1;
                    this.SetEC(EC_HIGH, EC_Ram_Address);
                    this.SetEC(EC_LOW, "0");
                    b = GetEC(EC_DATA, " ");
                    status = UInt32.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier);
                } while ((status != 0x00) && (count <= 10));

                if (status != 0)
                {
                    return "0";
                }


                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "1");
                b = GetEC(EC_DATA, " ");
                status = UInt32.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier);
                // Exactly 0x80 (128) is required, with no retry.
                if (status != 128)
                {
                    return "0";
                }


                // EC_HIGH is written once here. Inside the loop only EC_LOW changes.
                this.SetEC(EC_HIGH, EC_Ram_Address);
                b = "";
                // Reads byteCount bytes starting at offset 4. When j + 3 is below 10, the decimal
                // text "4" to "9" parses as the same hex value. From 10 on, the offset is
                // formatted as hex, so j = 7 gives "0A". With byteCount 8 the offsets run 0x04 to
                // 0x0B. A byteCount of 0 or less reads nothing and returns an empty string.
                for (int j = 1; j <= byteCount; j++)
                {
                    if (j + 3 >= 10)
                    {
                        this.SetEC(EC_LOW, (j + 3).ToString("X2"));
                    }
                    else
                    {
                        this.SetEC(EC_LOW, Convert.ToString(j + 3));
                    }

                    b = b + GetEC(EC_DATA, " ");
                }
                StringBuilder StringRet = new StringBuilder();
                // The joined hex text is split into two-character pairs, and each pair becomes one
                // character.
                for (int i1 = 0; i1 <= (b.Length - 2); i1 = i1 + 2)
                {
                    // Each byte becomes the char with that code, with no code page: "41" gives
                    // 'A', and "00" gives a zero char that stays in the result.
                    StringRet.Append(Convert.ToString(Convert.ToChar(int.Parse(b.Substring(i1, 2), System.Globalization.NumberStyles.AllowHexSpecifier))));
                }
                return StringRet.ToString();
            }

        }

        /// <summary>
        /// Port-only text read. It runs the same idle check, load, poll and status check as the
        /// port branch of RunSMBusCommandAndGetData(String, int), then turns byteCount bytes from
        /// offset 4 upward into a string, one char per byte. It returns "0" on a busy bus, a
        /// timeout, or a status other than 0x80, and it ignores bMIOSupportWMI20.
        /// </summary>
        public String RunSMBusCommandAndGetSlaveData(String byCommand, int byteCount)
        {

            UInt32 status;
            String b = "";

            // A nonzero value at offset 0 means the bus is busy, and "0" is returned before
            // anything is written.
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "0");
            b = GetEC(EC_DATA, " ");
            status = UInt32.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier);
            if (status != 0)
            {
                return "0";
            }

            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "2");
            this.SetEC(EC_DATA, "16");
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "3");
            this.SetEC(EC_DATA, byCommand);
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "24");
            this.SetEC(EC_DATA, "2");
            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "0");
            // This protocol value differs from the one in RunSMBusCommandAndGetData(String, int).
            // The rest of the sequence and the checks are the same.
            this.SetEC(EC_DATA, "8b");

            status = 0;
            int count = 0;
            // Up to eleven checks, 40 ms apart. A status still nonzero after the last check
            // returns "0".
            do
            {
                System.Threading.Thread.Sleep(40);
                count = count + 1;
                this.SetEC(EC_HIGH, EC_Ram_Address);
                this.SetEC(EC_LOW, "0");
                b = GetEC(EC_DATA, " ");
                status = UInt32.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier);
            } while ((status != 0x00) && (count <= 10));

            if (status != 0)
            {
                return "0";
            }


            this.SetEC(EC_HIGH, EC_Ram_Address);
            this.SetEC(EC_LOW, "1");
            b = GetEC(EC_DATA, " ");
            status = UInt32.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier);
            // Only 0x80 passes. 0xC0, accepted on the WMI paths, returns "0" here.
            if (status != 128)
            {
                return "0";
            }


            b = "";
            this.SetEC(EC_HIGH, EC_Ram_Address);
            // Offsets run from 4 to byteCount + 3. Values of 10 and above are formatted as hex,
            // such as "0C" for j = 9. Smaller ones use decimal text that reads the same in hex.
            for (int j = 1; j <= byteCount; j++)
            {
                if (j + 3 >= 10)
                {
                    this.SetEC(EC_LOW, (j + 3).ToString("X2"));
                }
                else
                {
                    this.SetEC(EC_LOW, Convert.ToString(j + 3));
                }
                b = b + GetEC(EC_DATA, " ");
            }

            StringBuilder StringRet = new StringBuilder();
            // Each two-character pair is one byte, so "4D" gives 'M'. An odd leftover character,
            // which GetEC's two-digit output does not produce for byte values, would be dropped by
            // the loop bound.
            for (int i = 0; i <= (b.Length - 2); i = i + 2)
            {
                StringRet.Append(Convert.ToString(Convert.ToChar(int.Parse(b.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier))));
            }
            return StringRet.ToString();
        }
    }
}
