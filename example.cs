#:project src/Dc590Wrapper.csproj
// Connects to one of two boards, writes bytes, reads them back
using DC2620A;
using LibUFT;

foreach (byte id in new byte[] { 0x11, 0x22 })
{
    Ftdi.Boards.Add(new byte[256]);
    Ftdi.Boards[^1][0xCF] = id;
}
using (Dc590Wrapper dc590 = Dc590Wrapper.Connect(0x22))
{
    dc590.TransmitSpiBytes(0x10, new byte[] { 0xDE, 0xAD });
    dc590.TransmitSpiBytes(0x12, 0xBE);
    Console.WriteLine(BitConverter.ToString(dc590.ReceiveSpiBytes(0x10, 3)));
}
