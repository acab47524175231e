// Stand-in for the named-pipe client that passes port reads and writes to a helper service. Here
// the ports reach the emulated controller in EmbeddedController.cs: 0x6C/0x68 are its command and
// data pair, 0x34D-0x34F and 0x4D-0x4F its index-high, index-low and data window.
using Stubs;

namespace NamedPipeClientLib
{
    public static class NativeNamedPipeClient
    {
        const int CommandPort = 0x6C, DataPort = 0x68, RamPage = 0xF4;

        static int command, step, register, page, index;

        /// <summary>There is no helper service to connect to.</summary>
        public static void ConnectNamedPipeServer(System.IntPtr handle)
        {
        }

        public static void WritePort(int port, int value)
        {
            switch (port)
            {
                case CommandPort:
                    command = value;
                    step = 0;
                    break;
                case DataPort when step == 0 && (command == 0x90 || command == 0x91):
                    register = value;
                    step = 1;
                    break;
                case DataPort when step == 1 && command == 0x91:
                    EmbeddedController.Write(register, value);
                    command = 0;
                    break;
                case 0x34D:
                case 0x4D:
                    page = value;
                    break;
                case 0x34E:
                case 0x4E:
                    index = value;
                    break;
                case 0x34F:
                case 0x4F:
                    if (page == RamPage)
                    {
                        EmbeddedController.Write(index, value);
                    }
                    break;
            }
        }

        /// <summary>Reads 0xFF where nothing answers.</summary>
        public static int ReadPort(int port, out bool ok)
        {
            ok = true;
            switch (port)
            {
                case DataPort when step == 1 && command == 0x90:
                    command = 0;
                    return EmbeddedController.Read(register);
                case 0x34F:
                case 0x4F:
                    return page == RamPage ? EmbeddedController.Read(index) : 0xFF;
                default:
                    ok = false;
                    return 0xFF;
            }
        }
    }
}
