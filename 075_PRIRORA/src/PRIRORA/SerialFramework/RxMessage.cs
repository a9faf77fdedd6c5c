/*
 * Holds one received frame as a fixed header buffer and a payload buffer, which callers fill
 * directly through HeaderBuffer and PayloadBuffer and then decode in order with the Get methods,
 * all reading through one reader over the payload array. Header accessors take the start code from
 * byte 0 and the code and payload length from the indices given to the constructor. Reset rewinds
 * the reader so the same instance can be reused for the next frame.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

[assembly: InternalsVisibleTo("UnitTests")]	// For NUnit testing classes

namespace PRIRORA.SerialFramework
{
    public class RxMessage : IMemoryPoolable, IDisposable
    {
        #region Fields
        private readonly uint _headerLen;
        private readonly int _commandCodeIndex;
        private readonly int _payloadLenIndex;
        private readonly byte[] _header;
        private readonly byte[] _payload;
        private readonly BinaryReader _payloadReader; 
        private readonly StringBuilder _stringBuilder;
        #endregion

        #region Constructors
        /// <summary>
        /// Both buffers are sized once here and never grow, and the reader wraps the payload array
        /// itself, so bytes written into PayloadBuffer are exactly what the Get methods return.
        /// </summary>
        protected RxMessage(uint headerLen, int payloadLen, int commandCodeIndex, int payloadLengthIndex)
        {
            _header = new byte[headerLen];
            _payload = new byte[payloadLen];
            _headerLen = headerLen;
            _commandCodeIndex = commandCodeIndex;
            _payloadLenIndex = payloadLengthIndex;
            _payloadReader = new BinaryReader(new MemoryStream(_payload));
            _stringBuilder = new StringBuilder(128);
        }
        #endregion

        #region Interface
        /// <summary>
        /// Only rewinds the payload reader; header and payload bytes stay until the next frame
        /// overwrites them.
        /// </summary>
        public void Reset()
        {
            _payloadReader.BaseStream.Position = 0;
        }

        public void Free()
        {
        }

        public byte[] HeaderBuffer => _header;

        public byte[] PayloadBuffer => _payload;

        public byte StartCode => _header[0];

        public byte Code => _header[_commandCodeIndex];

        public byte PayloadLength => _header[_payloadLenIndex];

        public uint HeaderLength => _headerLen;

        public bool GetBool()
        {
            return _payloadReader.ReadBoolean();
        }

        public byte GetByte()
        {
            return _payloadReader.ReadByte();
        }

        public sbyte GetSByte()
        {
            return _payloadReader.ReadSByte();

        }
        public short GetShort()
        {
            return _payloadReader.ReadInt16();
        }

        public ushort GetUShort()
        {
            return _payloadReader.ReadUInt16();
        }

        public int GetInt()
        {
            return _payloadReader.ReadInt32();
        }

        public uint GetUInt()
        {
            return _payloadReader.ReadUInt32();
        }

        public ushort GetUShortBigEndian()
        {
            return _payloadReader.ReadUInt16BigEndian();
        }

        /// <summary>
        /// Reads bytes up to a zero byte, which is consumed but not appended, turning each byte
        /// into one char; e.g. payload 41 42 00 yields "AB" and leaves the reader after the 00.
        /// With no zero before the end of the payload, ReadByte throws EndOfStreamException.
        /// </summary>
        public string GetString()
        {
            _stringBuilder.Clear();

            byte c;
            while (((c = _payloadReader.ReadByte()) != 0))
            {
                _stringBuilder.Append((char)c);
            }

            return _stringBuilder.ToString();
        }

        /// <summary>
        /// Prints the header in hex, then the first PayloadLength payload bytes, then the byte just
        /// after them; e.g. header 02 05 02 and payload 10 20 30 give "02 05 02 | 10 20 | 30 ", so
        /// the payload array needs at least PayloadLength + 1 bytes.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();

            foreach (var byt in HeaderBuffer)
                str.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", byt);

            str.Append("| ");

            for(int i=0; i < PayloadLength; i++)
                str.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", PayloadBuffer[i]);

            str.Append("| ");

            str.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", PayloadBuffer[PayloadLength]);

            return str.ToString();
        }

        /// <summary>
        /// Disposing the reader also disposes the MemoryStream it wraps.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _payloadReader?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
