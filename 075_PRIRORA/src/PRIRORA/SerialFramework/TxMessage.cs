/*
 * Builds an outgoing frame in one fixed buffer: callers write header and payload bytes in order
 * with the Add methods, then End writes the payload length into byte 2 and appends an 8-bit
 * additive checksum. Length follows the writer position, so after End it counts the whole frame
 * including the checksum. Reset seeks back to the start so the instance can be reused.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.SerialFramework
{
    public class TxMessage : IMemoryPoolable, IDisposable
    {
        private const int _payloadLenIndex = 2;
        private const int _headerLen = 3;
        #region Private Fields
        private readonly byte[] _txBuffer;
        private readonly BinaryWriter _txPayloadWriter;
        private readonly bool _g2Frame;
        #endregion

        #region Constructors
        /// <summary>
        /// When crcSkipStartCode is true, End leaves byte 0 out of the checksum. The buffer cannot
        /// grow, so writing past bufferSize throws from the MemoryStream.
        /// </summary>
        protected TxMessage(int bufferSize, bool crcSkipStartCode)
        {
            _txBuffer = new byte[bufferSize];
            _txPayloadWriter = new BinaryWriter(new MemoryStream(_txBuffer));
            _g2Frame = crcSkipStartCode;
        }
        #endregion


        #region Interface
        public byte[] Buffer => _txBuffer;

        public int Length => (int)_txPayloadWriter.BaseStream.Position;


        /// <summary>
        /// Moves the write position back to 0, so Length becomes 0; old bytes remain until
        /// overwritten.
        /// </summary>
        public void Reset()
        {
            _txPayloadWriter.Seek(0, SeekOrigin.Begin);
        }

        public void Free()
        {
        }
 
        public void AddBool(bool b)
        {
            _txPayloadWriter.Write(b);
        }

        public void AddByte(byte b)
        {
            _txPayloadWriter.Write(b);
        }

        public void AddShort(short s)
        {
            _txPayloadWriter.Write(s);
        }

        public void AddUShort(ushort us)
        {
            _txPayloadWriter.Write(us);
        }


        public void AddInt(int i)
        {
            _txPayloadWriter.Write(i);
        }

        public void AddUInt(uint ui)
        {
            _txPayloadWriter.Write(ui);
        }

        public void AddBuffer(byte[] buffer)
        {
            _txPayloadWriter.Write(buffer);
        }

        /// <summary>
        /// length is a byte, so one call copies at most 255 bytes.
        /// </summary>
        public void AddBuffer(byte[] buffer, int start, byte length)
        {
            _txPayloadWriter.Write(buffer, start, length);
        }

        /// <summary>
        /// Call once, after every header and payload byte has been written; a second call would
        /// count the earlier checksum as payload.
        /// </summary>
        public void End()
        {
            // Calculate the payload length
            int length = (int) _txPayloadWriter.BaseStream.Position;
            // Everything past the 3-byte header is payload; the byte cast keeps only the low 8
            // bits, so 260 payload bytes would store 4.
            int payloadLength = length - _headerLen;
            _txPayloadWriter.BaseStream.Position = _payloadLenIndex;
            _txPayloadWriter.Write((byte)payloadLength);

            // Calculate CRC
            _txPayloadWriter.BaseStream.Position = length;

            byte crc = 0;
            // Position is back at the end, so this is the header-plus-payload count.
            int crcLength = Length;
            int startPos = 0;

            if (_g2Frame)
            {
                ++startPos;
            }

            // The sum wraps modulo 256; e.g. bytes 02 05 02 10 20 sum to 0x39, or 0x37 when the
            // start code 02 is skipped.
            for (int i = startPos; i < crcLength; ++i)
            {
                crc += _txBuffer[i];
            }
            _txPayloadWriter.Write(crc);
        }
        #endregion

        /// <summary>
        /// Assumes End has run: the last byte is shown as the checksum and the bytes between header
        /// and checksum as payload.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();

            for(int i=0; i < _headerLen; i++)
                str.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[i]);

            str.Append("| ");

            for (int i = _headerLen; i < Length-1; i++)
                str.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[i]);

            str.Append("| ");

            str.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[Length-1]);

            return str.ToString();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _txPayloadWriter?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
