using System.IO;

namespace PRIRORA.UtilsLib
{
    public static class BinaryReaderHelpers
    {
        /// <summary>
        /// Reads four bytes, most significant first (network order).
        /// </summary>
        public static uint ReadUInt32BigEndian(this BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(4);
            if (bytes.Length < 4) throw new EndOfStreamException();
            return ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
        }

        /// <summary>
        /// Reads two bytes, most significant first (network order).
        /// </summary>
        public static ushort ReadUInt16BigEndian(this BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(2);
            if (bytes.Length < 2) throw new EndOfStreamException();
            return (ushort)((bytes[0] << 8) | bytes[1]);
        }
    }
}
