// Stand-in for the ACPI WMI library that reaches the embedded controller's registers and its
// SMBus host controller through WMI methods; it works on the emulated controller in
// EmbeddedController.cs.
using Stubs;

namespace MSIWMIACPI2
{
    public class WmiAcpiLib2
    {
        public enum Methods { Get_Data, Set_Data, Get_SMBUS, Set_SMBUS }

        /// <summary>The version every instance reports; code sets 1 to take the port path.</summary>
        public static int ReportedMajorVersion = 2;

        public int WmiMajorVersion
        {
            get { return ReportedMajorVersion; }
        }

        /// <summary>
        /// Answers true with output[0] = 1 and the value in output[1]; the data halves of the SMBus
        /// block fill output[1..16].
        /// </summary>
        public bool ExecuteWmiMethod(Methods method, byte index, byte[] input, out byte[] output)
        {
            output = new byte[32];
            output[0] = 1;
            switch (method)
            {
                case Methods.Get_Data:
                    output[1] = EmbeddedController.Read(index);
                    return true;
                case Methods.Set_Data:
                    EmbeddedController.Write(index, input[0]);
                    return true;
                case Methods.Get_SMBUS when index == EmbeddedController.Protocol || index == EmbeddedController.Status:
                    output[1] = EmbeddedController.Read(index);
                    return true;
                case Methods.Get_SMBUS when index == 3 || index == 4:
                    for (int i = 0; i < 16; i++)
                    {
                        output[1 + i] = EmbeddedController.Read(EmbeddedController.Data + (index - 3) * 16 + i);
                    }
                    return true;
                case Methods.Set_SMBUS when index == 0:
                    EmbeddedController.Write(EmbeddedController.Protocol, input[0]);
                    return true;
                case Methods.Set_SMBUS when index == 2:
                    EmbeddedController.Write(EmbeddedController.Address, input[0]);
                    EmbeddedController.Write(EmbeddedController.Command, input[1]);
                    return true;
                case Methods.Set_SMBUS when index == 5:
                    EmbeddedController.Write(EmbeddedController.Count, input[0]);
                    return true;
                default:
                    output[0] = 0;
                    return false;
            }
        }
    }
}
