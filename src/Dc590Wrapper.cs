/*
 * Exchanges SPI data with a DC590 over an FTDI serial link using text commands that carry
 * addresses and bytes as two-digit hex. Connect scans controllers and keeps the first whose byte
 * at address 0xCF matches the demo id.
 */
using LibUFT;
using System;
using System.Globalization;
using System.Text;

namespace DC2620A
{
    // Simple wrapper around the serial communication with DC590
    public class Dc590Wrapper : IDisposable
    {
        private Ftdi ftdi;

        private Dc590Wrapper(Ftdi ftdi)
        {
            this.ftdi = ftdi;
        }

        // Find a connected DC590 with the specified Id
        public static Dc590Wrapper Connect(byte demoId)
        {
            int startId = 0;
            // startId is passed by reference so each call resumes the search after the last
            // controller found.
            while (Ftdi.FindController2(ref startId, ControllerType.DC590, out string _, out string location))
            {
                Dc590Wrapper dc590 = new Dc590Wrapper(Ftdi.Open(location, 100, 50));
                try
                {
                    // Any failure or mismatch falls through to disposing this connection before
                    // trying the next.
                    if (dc590.ReceiveSpiBytes(0xCF, 1)[0] == demoId)
                        return dc590;
                }
                // Ignore any communication errors
                catch { }
                try
                {
                    dc590.Dispose();
                }
                catch { }
            }
            return null;
        }

        public void Dispose() => ((IDisposable)ftdi).Dispose();

        public void SetReadTimeout(int timeout) => ftdi.SetTimeout(timeout);

        public Byte[] ReceiveSpiBytes(byte address, int numBytes)
        {
            // For address 0xCF and two bytes this sends "MSxSCFRRX", with one R per byte to read.
            ftdi.SendString("MSxS" + address.ToString("X2") + new String('R', numBytes) + "X");
            string resp = ftdi.ReceiveString(numBytes * 2);
            byte[] ret = new byte[numBytes];
            // Each byte arrives as two hex characters; if fewer arrive, the remaining bytes stay
            // zero.
            for (int i=0; i < resp.Length / 2; i++)
                ret[i] = byte.Parse(resp.Substring(i * 2, 2), NumberStyles.HexNumber);
            return ret;
        }

        public void TransmitSpiBytes(byte address, byte[] data)
        {
            // Each data byte is prefixed with S, so writing 0x12 to address 0x40 sends
            // "MSxS40S12X".
            StringBuilder s = new StringBuilder("MSxS" + address.ToString("X2"));
            foreach (byte val in data)
                s.Append("S" + val.ToString("X2"));
            s.Append("X");
            ftdi.SendString(s.ToString());
        }

        public void TransmitSpiBytes(byte address, byte data)
        {
            TransmitSpiBytes(address, new byte[] { data });
        }
    }
}
