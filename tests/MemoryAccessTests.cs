using MemoryIO;
using MSIWMIACPI2;
using Stubs;
using Xunit;

namespace ZenraTix.Tests
{
    /// <summary>
    /// MemoryAccess against the emulated controller, on the WMI path (version 2) and the port path
    /// (version 1). Every test starts from a reset controller; the tests share it, so they stay in
    /// this one class, whose tests xunit runs one at a time.
    /// </summary>
    public class MemoryAccessTests
    {
        public MemoryAccessTests()
        {
            EmbeddedController.Reset();
        }

        static MemoryAccess Open(int wmiVersion)
        {
            WmiAcpiLib2.ReportedMajorVersion = wmiVersion;
            return new MemoryAccess();
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void WordReadReturnsTheBatteryWord(int wmiVersion)
        {
            EmbeddedController.SetWord(0x17, 312);

            Assert.Equal(312, Open(wmiVersion).RunSMBusCommandAndGetData("17"));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void PFAndOperationStatusComeInDocumentedOrder(int wmiVersion)
        {
            EmbeddedController.SetBlock(0x53, new byte[] { 0x11, 0x22, 0x33, 0x44 });

            int[] status = Open(wmiVersion).RunSMBusCommandAndGetPFAndOperationStatus("53");

            // PF byte 1, OP byte 1, PF byte 2, OP byte 2: the block's bytes 1, 0, 3, 2.
            Assert.Equal(new[] { 0x22, 0x11, 0x44, 0x33 }, status);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void WordReadAfterABlockReadTakesOnlyTheWordsTwoBytes(int wmiVersion)
        {
            EmbeddedController.SetWord(0x17, 120);
            EmbeddedController.SetBlock(0x54, new byte[] { 0x07, 0x00, 0x40, 0x01 });
            MemoryAccess memory = Open(wmiVersion);

            memory.RunSMBusCommandAndGetPFAndOperationStatus("54");

            Assert.Equal(120, memory.RunSMBusCommandAndGetData("17"));
        }

        [Theory]
        [InlineData(2, false)]
        [InlineData(1, false)]
        [InlineData(1, true)]
        public void TextReadReturnsTheBatteryText(int wmiVersion, bool withPec)
        {
            // A byte below 0x10, here a leading count, must keep its two hex digits on the port path.
            EmbeddedController.SetCommandBlock(0x21, System.Text.Encoding.ASCII.GetBytes("\u0007bq20z45"));
            MemoryAccess memory = Open(wmiVersion);

            string text = withPec ? memory.RunSMBusCommandAndGetSlaveData("21", 8) : memory.RunSMBusCommandAndGetData("21", 8);

            // The WMI path decodes the whole 32-byte block, so NULs follow the text.
            Assert.Equal("\u0007bq20z45", text.TrimEnd('\0'));
        }

        [Theory]
        [InlineData(2, "BF")]
        [InlineData(1, "CF")]
        public void PFReadThatFailsClearsTheControlByteAgain(int wmiVersion, string controlRegister)
        {
            EmbeddedController.BatteryPresent = false;
            MemoryAccess memory = Open(wmiVersion);

            Assert.Equal(new int[4], memory.RunSMBusCommandAndGetPFAndOperationStatus("53"));
            Assert.Equal("00", memory.Read(controlRegister));
        }

        [Theory]
        [InlineData(2, -1)]
        [InlineData(1, 0)]
        public void WordReadFromAnAbsentBatteryFails(int wmiVersion, int expected)
        {
            EmbeddedController.BatteryPresent = false;

            Assert.Equal(expected, Open(wmiVersion).RunSMBusCommandAndGetData("17"));
        }

        [Fact]
        public void RegisterWrittenOnThePortPathReadsBack()
        {
            MemoryAccess memory = Open(1);

            // The charge tab writes a stop level of 80 as "50".
            memory.Write("F0", "50");

            Assert.Equal("50", memory.Read("F0"));
        }

        [Fact]
        public void BackDoorFailsOnlyWhereA0ToA3AllReadFF()
        {
            MemoryAccess memory = Open(1);
            Assert.True(memory.CheckBackDoor());

            foreach (string register in new[] { "A0", "A1", "A2", "A3" })
            {
                memory.Write(register, "FF");
            }

            Assert.False(memory.CheckBackDoor());
        }
    }
}
