/*
 * Plain container for one packet's Length, Id, Data bytes and Crc.
 */
namespace OblaLio
{
    public class Packet
    {
        public ushort Length;
        public ushort Id;
        public byte[] Data;
        public byte Crc;

    }
}
