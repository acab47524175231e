// Stand-in for the notebook's embedded controller and the smart battery behind its ACPI SMBus
// host controller. These machines have neither; the three stand-in libraries beside this file
// all reach this one emulated controller, so what one path writes the other reads.
using System;
using System.Collections.Generic;

namespace Stubs
{
    public static class EmbeddedController
    {
        // The SMBus host controller's registers, as MemoryAccess writes them.
        internal const int Protocol = 0, Status = 1, Address = 2, Command = 3, Data = 4, Count = 0x24;
        const byte Battery = 0x16, ManufacturerAccess = 0x00, ManufacturerData = 0x23;

        static readonly byte[] registers = new byte[256];
        static readonly Dictionary<int, int> words = new Dictionary<int, int>();
        static readonly Dictionary<int, byte[]> blocks = new Dictionary<int, byte[]>();
        static readonly Dictionary<int, byte[]> commandBlocks = new Dictionary<int, byte[]>();

        /// <summary>Whether the smart battery answers on the bus.</summary>
        public static bool BatteryPresent { get; set; } = true;

        /// <summary>Sets the word the battery returns for an SMBus command.</summary>
        public static void SetWord(byte command, int value)
        {
            words[command] = value;
        }

        /// <summary>Sets the block command 0x23 returns after this ManufacturerAccess value.</summary>
        public static void SetBlock(int manufacturerAccess, byte[] block)
        {
            blocks[manufacturerAccess] = block;
        }

        /// <summary>Sets the block any other command returns, such as a text field.</summary>
        public static void SetCommandBlock(byte command, byte[] block)
        {
            commandBlocks[command] = block;
        }

        /// <summary>Clears the registers and the battery, and reports WMI version 2 again.</summary>
        public static void Reset()
        {
            Array.Clear(registers, 0, registers.Length);
            words.Clear();
            blocks.Clear();
            commandBlocks.Clear();
            BatteryPresent = true;
            MSIWMIACPI2.WmiAcpiLib2.ReportedMajorVersion = 2;
        }

        internal static byte Read(int register)
        {
            return registers[register & 0xFF];
        }

        /// <summary>A protocol written to register 0 runs the transfer at once.</summary>
        internal static void Write(int register, int value)
        {
            register &= 0xFF;
            registers[register] = (byte)value;
            if (register == Protocol && value != 0)
            {
                registers[Status] = Transfer((byte)value) ? (byte)0x80 : (byte)0x90;
                registers[Protocol] = 0;
            }
        }

        static bool Transfer(byte protocol)
        {
            byte command = registers[Command];
            if (!BatteryPresent || registers[Address] != Battery)
            {
                return false;
            }
            // Bit 7 is the host controller's PEC flag: such a transfer is answered like its plain form.
            switch (protocol & 0x7F)
            {
                case 0x09:
                    words.TryGetValue(command, out int word);
                    registers[Data] = (byte)word;
                    registers[Data + 1] = (byte)(word >> 8);
                    return true;
                case 0x08:
                    words[command] = registers[Data] | (registers[Data + 1] << 8);
                    return true;
                case 0x0B:
                    byte[] block;
                    if (command == ManufacturerData)
                    {
                        words.TryGetValue(ManufacturerAccess, out int access);
                        blocks.TryGetValue(access, out block);
                    }
                    else
                    {
                        commandBlocks.TryGetValue(command, out block);
                    }
                    block = block ?? new byte[0];
                    Array.Copy(block, 0, registers, Data, Math.Min(block.Length, 32));
                    registers[Count] = (byte)block.Length;
                    return true;
                default:
                    return false;
            }
        }
    }
}
