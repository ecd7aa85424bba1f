// Stand-in for LibUFT, the DC590's USB driver, with the DC590 and its demo board, which can't be had here
using System;
using System.Collections.Generic;
using System.Threading;

namespace LibUFT
{
    public enum ControllerType
    {
        DC590
    }

    public class Ftdi : IDisposable
    {
        // The DC590s plugged in, each its board's SPI register bytes; its index is its location
        public static readonly List<byte[]> Boards = new List<byte[]>();

        private byte[] board;
        private int readTimeout;
        private string reply = "";

        public static bool FindController2(ref int startId, ControllerType type, out string description, out string location)
        {
            description = type.ToString();
            location = startId.ToString();
            return startId++ < Boards.Count;
        }

        public static Ftdi Open(string location, int readTimeout, int writeTimeout) =>
            new Ftdi { board = Boards[int.Parse(location)], readTimeout = readTimeout };

        public void SetTimeout(int timeout) => readTimeout = timeout;

        // Carries out the DC590 commands M, x, S, R and X
        public void SendString(string command)
        {
            ObjectDisposedException.ThrowIf(board == null, this);
            int address = -1;
            for (int i = 0; i < command.Length; i++)
            {
                char c = command[i];
                if (c == 'M')
                    i++;
                else if (c == 'x')
                    address = -1;
                else if (c == 'S')
                {
                    byte val = Convert.ToByte(command.Substring(i + 1, 2), 16);
                    i += 2;
                    // The first S after x is the register address
                    if (address < 0)
                        address = val;
                    else if (address < board.Length)
                        board[address++] = val;
                }
                else if (c == 'R' && address < board.Length)
                    reply += board[address++].ToString("X2");
            }
        }

        public string ReceiveString(int count)
        {
            if (reply.Length < count)
                Thread.Sleep(readTimeout);
            string s = reply.Substring(0, Math.Min(count, reply.Length));
            reply = reply.Substring(s.Length);
            return s;
        }

        void IDisposable.Dispose() => board = null;
    }
}
