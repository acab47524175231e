using MemoryIO;
using Stubs;
using Xunit;

namespace ZenraTix.Tests
{
    /// <summary>
    /// MemoryAccess against the emulated controller. Every test starts from a reset controller;
    /// the tests share it, so they run one at a time (xunit runs one class's tests in turn).
    /// </summary>
    public class MemoryAccessTests
    {
        public MemoryAccessTests()
        {
            EmbeddedController.Reset();
        }

        [Fact]
        public void WordReadReturnsTheBatteryWord()
        {
            EmbeddedController.SetWord(0x17, 312);

            Assert.Equal(312, new MemoryAccess().RunSMBusCommandAndGetDate("17"));
        }

        [Fact]
        public void PFAndOperationStatusComeInDocumentedOrder()
        {
            EmbeddedController.SetBlock(0x53, new byte[] { 0x11, 0x22, 0x33, 0x44 });

            int[] status = new MemoryAccess().RunSMBusCommandAndGetPFAndOPerationStatus("53");

            // PF byte 1, OP byte 1, PF byte 2, OP byte 2: the block's bytes 1, 0, 3, 2.
            Assert.Equal(new[] { 0x22, 0x11, 0x44, 0x33 }, status);
        }

        [Fact]
        public void WordReadFromAnAbsentBatteryReturnsMinusOne()
        {
            EmbeddedController.BatteryPresent = false;

            Assert.Equal(-1, new MemoryAccess().RunSMBusCommandAndGetDate("17"));
        }
    }
}
