/*
 * Tests run the wrapper against the stub Ftdi, whose static Boards list holds one 256-byte
 * register array per plugged-in DC590, with the demo ID at 0xCF. PlugIn rebuilds that list before
 * each test, so results don't depend on test order.
 */
using LibUFT;
using System;
using System.Diagnostics;
using Xunit;

namespace DC2620A.Tests
{
    public class Dc590WrapperTests
    {
        // Plugs in boards with these demo IDs, connects to the last
        private static Dc590Wrapper PlugIn(params byte[] ids)
        {
            Ftdi.Boards.Clear();
            foreach (byte id in ids)
            {
                Ftdi.Boards.Add(new byte[256]);
                Ftdi.Boards[^1][0xCF] = id;
            }
            return Dc590Wrapper.Connect(ids[^1]);
        }

        [Fact]
        public void ConnectAndDispose()
        {
            Dc590Wrapper dc590 = PlugIn(1, 2);
            dc590.TransmitSpiBytes(0x10, 5);
            // ID 2 was plugged in second, so its registers sit at index 1.
            Assert.Equal(5, Ftdi.Boards[1][0x10]);
            // No board holds ID 3, so Connect gives null.
            Assert.Null(Dc590Wrapper.Connect(3));
            dc590.Dispose();
            Assert.Throws<ObjectDisposedException>(() => dc590.TransmitSpiBytes(0, 0));
        }

        [Fact]
        public void WriteThenRead()
        {
            Dc590Wrapper dc590 = PlugIn(2);
            dc590.TransmitSpiBytes(0x20, new byte[] { 1, 0xAB });
            dc590.TransmitSpiBytes(0x22, 0xFF);
            Assert.Equal(new byte[] { 1, 0xAB, 0xFF }, dc590.ReceiveSpiBytes(0x20, 3));
        }

        [Fact]
        public void ShortReplyWaitsTimeoutLeavesZeros()
        {
            Dc590Wrapper dc590 = PlugIn(2);
            dc590.TransmitSpiBytes(0xFF, 0x12);
            dc590.SetReadTimeout(150);
            Stopwatch watch = Stopwatch.StartNew();
            // 0xFF is the last register, so the stub answers one byte short. The read waits the
            // full 150 ms, and the missing byte reads as 0.
            Assert.Equal(new byte[] { 0x12, 0 }, dc590.ReceiveSpiBytes(0xFF, 2));
            Assert.True(watch.ElapsedMilliseconds >= 150);
        }
    }
}
