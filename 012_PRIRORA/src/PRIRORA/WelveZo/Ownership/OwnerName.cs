using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using ArgumentException = System.ArgumentException;

namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    /// A name associated with an owner.
    /// </summary>
    [VersionOneFeature]
    public sealed class OwnerName : IEquatable<OwnerName>
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the owner name class with the input ascii byte equivalent.
        /// </summary>
        /// <param name="asciiBytes">Array of ascii bytes representing the name.</param>
        /// <exception cref="ArgumentException">Provided array can not be be represented as an owner name.</exception>
        public OwnerName(byte[] asciiBytes)
        {
            // Requires exactly LengthInBytes bytes that all decode as ASCII; BytesDefineValidName
            // holds the rule.
            PriroraAssert.Assert(null != asciiBytes);
            PriroraAssert.Assert(BytesDefineValidName(asciiBytes));

            // Copied so that later edits to the caller's array cannot change this name.
            m_asciiBytes = (byte[]) asciiBytes.Clone();
        }

        /// <summary>
        /// Initializes a new instance of the owner name class with the input string.
        /// </summary>
        /// <param name="name">The string representing the name.</param>
        /// <exception cref="ArgumentException">Provided string can not be be represented as an owner name.</exception>
        public OwnerName(string name)
            : this(ToPaddedBytes(name))
        {
            // Runs after the chained constructor, so ToPaddedBytes has already thrown for any
            // invalid string.
            PriroraAssert.Assert(StringDefinesValidName(name));
        }

        /// <summary>
        /// Thirty-two zero bytes give an empty Name. No string can build this value, because empty
        /// names are rejected, but an all-zero byte array can, and it equals None.
        /// </summary>
        private OwnerName()
            : this(new byte[LengthInBytes])
        {}

        #endregion

        /// <summary>
        /// The maximum size (in bytes) of the ascii byte array.
        /// </summary>
        public const ushort LengthInBytes = 32;

        /// <summary>
        /// Encoding codepage to use for conversion to ascii bytes.
        /// </summary>
        private const int AsciiCodePage = 20127;

        /// <summary>
        /// Code page 20127 is US-ASCII. The exception fallbacks make non-ASCII input throw instead
        /// of becoming '?', and both validators depend on that.
        /// </summary>
        private static readonly Encoding AsciiEncoding = Encoding.GetEncoding(AsciiCodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);

        /// <summary>
        /// A special owner name which is defined to be not a valid representation for any owner.
        /// </summary>
        public static readonly OwnerName None = new OwnerName();

        /// <summary>
        /// Length must be exactly 32. Embedded and trailing zeros pass, so padded names validate.
        /// </summary>
        public static bool BytesDefineValidName(byte[] bytes)
        {
            if (null == bytes || bytes.Length != LengthInBytes)
            {
                return false;
            }

            try
            {
                AsciiEncoding.GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For example, a 32-character name passes with no padding. A name of 33 characters fails,
        /// as does one of whitespace only or one with any non-ASCII character.
        /// </summary>
        public static bool StringDefinesValidName(string str)
        {
            if (string.IsNullOrEmpty(str) || string.IsNullOrWhiteSpace(str))
            {
                return false;
            }
            
            try
            {
                return (AsciiEncoding.GetByteCount(str.ToCharArray()) <= LengthInBytes);
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts a string to a zero-padded array of ascii bytes.
        /// </summary>
        /// <param name="name">The name to convert.</param>
        /// <returns>The corresponding ascii bytes.</returns>
        /// <exception cref="ArgumentException">Provided string can not be represented as an
        /// owner name.</exception>
        private static byte[] ToPaddedBytes(string name)
        {
            PriroraAssert.Assert(null != name);

            if (StringDefinesValidName(name) == false)
            {
                throw new ArgumentException("Provided string can not be represented as an owner name",
                    "str");
            }

            var nameBytes = AsciiEncoding.GetBytes(name);
            // For example, "Desk" becomes 4 bytes plus 28 zeros. The result is always 32 bytes.
            return nameBytes.Concat(Padding(nameBytes)).ToArray();
        }

        private static IEnumerable<byte> Padding(byte[] bytes)
        {
            PriroraAssert.Assert(null != bytes);
            PriroraAssert.Assert(bytes.Length <= LengthInBytes);

            var paddingLength = LengthInBytes - bytes.Length;
            return Enumerable.Repeat((byte) 0, paddingLength);
        }

        /// <summary>
        /// A copy of the name as an ascii byte array.
        /// </summary>
        public byte[] AsciiBytes => (byte[]) m_asciiBytes.Clone();

        /// <summary>
        /// Stops at the first zero byte. Names that differ only after an embedded zero therefore
        /// print alike yet compare unequal.
        /// </summary>
        private string Name => new string(AsciiEncoding.GetString(m_asciiBytes).TakeWhile(
            character => '\0' != character).ToArray());

        #region Overrides of Object

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="other">The object to compare with the current object. </param>
        public bool Equals(OwnerName other)
        {
            if (null == other)
            {
                return false;
            }

            // This class has no == overload, so this is a reference-identity shortcut.
            if (this == other)
            {
                return true;
            }

            return m_asciiBytes.SequenceEqual(other.m_asciiBytes);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as OwnerName);
        }

        public override int GetHashCode()
        {
            // Folds every byte, padding included, so it agrees with the byte-wise Equals.
            return m_asciiBytes.Aggregate(0, (hash, value) => (hash * 397) ^ value.GetHashCode());
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Padding is stripped, so None prints as an empty string.
            return Name;
        }

        #endregion

        /// <summary>
        /// The actual value as an ascii byte array (i.e. ansi string).
        /// </summary>
        private readonly byte[] m_asciiBytes;
    }
}
