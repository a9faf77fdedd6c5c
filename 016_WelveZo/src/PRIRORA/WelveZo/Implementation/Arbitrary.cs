/*
 * Converts between 32-bit words and big-endian byte streams, and builds and parses a message
 * header made of words. Outgoing data flows from arrays of words through Template.LoadMemory,
 * which packs whole arrays under a word limit, asks a header factory for the header words and
 * serializes everything with QuoteSolution. Incoming data flows through DockingPaneSite.AddWindow,
 * which reads header words with VectorDesigner.JoinPlugin and leaves the byte stream positioned at
 * the payload. The TypeCodec subclasses map single values to and from words, and each Decode
 * returns how many words it consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Implementation.Utilities;
using PRIRORA.UtilsLib;
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation
{
    namespace Streaming
    {
        /// <summary>
        /// Big-endian conversion between bytes and 32-bit words; the byte readers advance a shared
        /// enumerator, so successive calls read consecutive words.
        /// </summary>
        internal static class VectorDesigner
        {
            /// <summary>
            /// Number of bytes in one word (4).
            /// </summary>
            public const int captionList = sizeof(uint);

            /// <summary>
            /// Joins bytes into single UInt32.
            /// </summary>
            public static UInt32 JoinPlugin(this IEnumerator<byte> bytes)
            {
                // Reads the next four bytes with the first byte most significant; for example,
                // bytes 01 02 03 04 give 0x01020304. It throws ArgumentException if the enumerator
                // runs out early, after some bytes have already been consumed.
                UInt32 result = 0;
                for (int index = 1;   index <= captionList;   index++)
                {
                    if (false == bytes.MoveNext())
                    {
                        throw new ArgumentException("Enumerator failed to yield sufficient bytes");
                    }

                    UInt32 value = bytes.Current;
                    if (index != 0)
                    {
                        // The shift runs 24, 16, 8 and 0 for index 1 to 4, which places each byte
                        // in its big-endian position.
                        Int32 shift = (captionList - index) * 8;
                        value <<= shift;
                    }
                    result |= value;
                }
                return result;
            }

            /// <summary>
            /// Reads count consecutive words from the same enumerator; a count of zero returns an
            /// empty array without touching the enumerator.
            /// </summary>
            public static UInt32[] AddWindow(this IEnumerator<byte> bytes, UInt32 count)
            {
                UInt32[] result = new UInt32[count];

                for (int index = 0;   index < count;   index++)
                {
                    result[index] = bytes.JoinPlugin();
                }
                return result;
            }

            /// <summary>
            /// Enumerates UInt32 as bytes.
            /// </summary>
            public static IEnumerable<byte> QuoteSolution(this IEnumerable<UInt32> words)
            {
                // BitConverter.GetBytes uses machine byte order, so reversing gives
                // most-significant-first bytes on a little-endian machine, four bytes per word.
                // The result is lazy and is only produced when enumerated.
                return words
                    .Select(BitConverter.GetBytes)
                    .SelectMany(value => value.Reverse());
            }
        }   // class VectorDesigner

        /// <summary>
        /// Word checksum used over streams of words.
        /// </summary>
        internal static class TemplateType
        {
            /// <summary>
            /// Computes word stream's checksum.
            /// </summary>
            public static UInt32 ConnectConfig(this IEnumerable<UInt32> words)
            {
                // Each step rotates the 32-bit running sum right by one bit and then adds the word
                // modulo 2^32. For example, sum 1 followed by word 2 gives 0x80000000 + 2 =
                // 0x80000002. An empty stream gives 0.
                UInt64 sum = 0;
                foreach (UInt32 word in words)
                {
                    sum = (sum >> 1) + ((sum & 1) << 31);
                    sum += word;
                    sum &= 0xFFFFFFFF;
                }
                return (UInt32)sum;
            }
        }   // class TemplateType

        /// <summary>
        /// Hands out a fixed set of word arrays as byte packets, keeping whole arrays together and
        /// advancing a cursor across calls.
        /// </summary>
        internal sealed class Template : DisposableObject
        {
            #region Consts

            /// <summary>
            /// Size of a word in bytes.
            /// </summary>
            private const int BytesPerWord = 4;

            #endregion

            #region Fields

            /// <summary>
            /// Supplies the header word count (BuildDirectory) and the header words for a given
            /// payload (EditView).
            /// </summary>
            private DiskFactory headerFactory;
            private UInt32[][] wordArrays;
            /// <summary>
            /// Captured at construction, so AddIcon keeps working from this count and the cursor
            /// alone.
            /// </summary>
            private readonly Int32 arrayCount;

            /// <summary>
            /// Index of next array to be read.
            /// </summary>
            private int nextArrayIndex;

            #endregion

            #region Ctor

            public Template(DiskFactory headerFactory, UInt32[][] wordArrays)
            {
                this.headerFactory = headerFactory;
                this.wordArrays = wordArrays;
                this.arrayCount = this.wordArrays.Length;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Indicates if there is source data left to read.
            /// </summary>
            public bool AddIcon
            {
                get
                {
                    // True until the cursor has passed every array.
                    return false == (this.nextArrayIndex == this.arrayCount);
                }
            }

            #endregion

            #region Public

            /// <summary>
            /// Builds the next packet of whole arrays that fits within the given number of bytes.
            /// </summary>
            public Byte[] LoadMemory(UInt32 maxBytes)
            {
                // Calling this again once every array has been consumed is an error, not an empty
                // result.
                if (false == AddIcon)
                {
                    throw new InvalidOperationException("Enumerator has reached the end");
                }
                // Header size in bytes; with BuildDirectory = 6 this reserves 24 bytes.
                UInt32 size = (UInt32)(this.headerFactory.BuildDirectory * BytesPerWord);
                // If the header alone fills the limit, no array can fit, so null is returned and
                // the cursor stays where it was.
                if (size >= maxBytes)
                {
                    return null;
                }
                // Arrays are taken in order, and the loop stops at the first array that would
                // overflow; later, smaller arrays are not tried. With a 24-byte header, maxBytes =
                // 100 and arrays of 10, 5 and 5 words, the totals are 64 and 84, then 104 > 100,
                // so two arrays are sent and the third waits for the next call. A total exactly
                // equal to maxBytes is accepted.
                List<UInt32[]> arrays = new List<UInt32[]>();
                while (this.AddIcon)
                {
                    UInt32[] array = this.wordArrays[this.nextArrayIndex];
                    Int32 arraySize = array.Length * BytesPerWord;
                    UInt32 newSize = size + Convert.ToUInt32(arraySize);
                    if (newSize > maxBytes)
                    {
                        break;
                    }
                    size = newSize;
                    arrays.Add(array);
                    this.nextArrayIndex++;
                }
                // When even the next array does not fit, null is returned with the cursor
                // unchanged, so the caller can retry with a larger limit.
                if (arrays.Count == 0)
                {
                    return null;
                }
                UInt32[] payload = arrays.SelectMany(value => value).ToArray();

                // The header words are computed from the flattened payload and placed before it,
                // and the whole sequence is serialized as big-endian bytes.
                return VectorDesigner.QuoteSolution(this.headerFactory.EditView(payload).Concat(payload)).ToArray();
            }

            #endregion

            #region DisposableObject

            /// <summary>
            /// Releases the references to the factory and the arrays only on managed disposal.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        this.headerFactory = null;
                        this.wordArrays = null;
                    }
                }
                finally
                {
                    // Runs in finally, so base cleanup happens even if the body throws.
                    base.Dispose(canDisposeManagedResources);
                }
            }

            #endregion
        }   // class Template

        /// <summary>
        /// Base for header factories that only report a header word count; calling EditView through
        /// the DiskFactory interface throws NotSupportedException.
        /// </summary>
        internal abstract class ToolboxFactory : DiskFactory 
        {
            #region DiskFactory

            public abstract UInt32 BuildDirectory { get; }

            #endregion

            #region DiskFactory Explicit implementation

            IEnumerable<UInt32> DiskFactory.EditView(IEnumerable<UInt32> words)
            {
                throw new NotSupportedException();
            }

            #endregion
        }   // class ToolboxFactory
    }

    namespace Serialization
    {
        /// <summary>
        /// Writes and reads the message header: a protocol version word, an optional
        /// device-contract version word, then four further words.
        /// </summary>
        internal static class DockingPaneSite
        {
            /// <summary>
            /// Header length in words: 6 when the version carries a device-contract version,
            /// otherwise 5, matching the words JoinPlugin yields.
            /// </summary>
            public static UInt16 ConnectConfig(Version version)
            {
                if (ProtocolVersioning.VersionHasDeviceContractVersioning(version))
                {
                    return 6;
                }
                return 5;
            }

            /// <summary>
            /// Yields the header as words in the same layout the parser reads. Versions are packed
            /// as major &lt;&lt; 16 | minor.
            /// </summary>
            public static IEnumerable<UInt32> JoinPlugin(this ConfigSerializer header)
            {
                UInt32 protocolVersion = header.captionList.ConnectConfig();
                yield return protocolVersion;

                if (ProtocolVersioning.VersionHasDeviceContractVersioning(header.captionList))
                {
                    UInt32 deviceContractVersion = header.firstQuery.ConnectConfig();
                    yield return deviceContractVersion;
                }

                yield return header.optionsHandle;

                yield return header.childHandler;

                yield return header.dataList;

                yield return header.parentNames;
            }

            /// <summary>
            /// An empty payload yields no header and no stream. Otherwise the returned stream has
            /// already advanced past the header bytes, so the caller reads the payload from where
            /// parsing stopped.
            /// </summary>
            public static ConfigSerializer AddWindow(MessagePayload payload, out ByteStream stream)
            {
                if (payload.Length < 1)
                {
                    stream = null;
                    return null;
                }
                stream = new ByteStream(payload.Data, Convert.ToUInt32(payload.Length));

                Boolean isComplete;

                ConfigSerializer header = AddWindow(stream, out isComplete);

                // For an unsupported protocol version only the version is parsed, so the stream is
                // withheld while the partial header is still returned.
                if (false == isComplete)
                {
                    stream = null;
                }
                return header;
            }

            private static ConfigSerializer AddWindow(IEnumerator<byte> byteEnumerator, out Boolean isComplete)
            {
                try
                {
                    #region retrieve protocolVersion

                    // The first big-endian word unpacks as major in the high 16 bits and minor in
                    // the low 16 bits; bytes 00 01 00 02 give version 1.2.
                    Version protocolVersion = ConnectionQueue.JoinPlugin(VectorDesigner.JoinPlugin(byteEnumerator));

                    // Parsing stops here for versions the code cannot read, before any further
                    // bytes are consumed.
                    if (false == ProtocolVersioning.VersionIsComprehensible(protocolVersion))
                    {
                        isComplete = false;
                        return new ConfigSerializer(protocolVersion);
                    }

                    #endregion

                    #region retrieve deviceContractVersion

                    // The second word is present only for versions with device-contract
                    // versioning; otherwise Version.None is used and no bytes are read.
                    Version deviceContractVersion = ProtocolVersioning.VersionHasDeviceContractVersioning(protocolVersion) ?
                                ConnectionQueue.JoinPlugin(VectorDesigner.JoinPlugin(byteEnumerator)) : Version.None;

                    #endregion

                    #region retrieve packetInfo

                    // The remaining four words are read in a fixed order; any short read throws
                    // inside VectorDesigner.JoinPlugin.
                    UInt32 messagingIdFirst     = VectorDesigner.JoinPlugin(byteEnumerator);
                    UInt32 messagingIdSecond    = VectorDesigner.JoinPlugin(byteEnumerator);
                    UInt32 stuffLength          = VectorDesigner.JoinPlugin(byteEnumerator);
                    UInt32 payloadBytesCount    = VectorDesigner.JoinPlugin(byteEnumerator);

                    #endregion

                    isComplete = true;

                    return new ConfigSerializer(protocolVersion, deviceContractVersion,
                        new MultiPartMessagingId(messagingIdFirst, messagingIdSecond), stuffLength, payloadBytesCount);
                }
                catch (ArgumentException x)
                {
                    // Re-raises running out of bytes as an ArgumentException naming
                    // byteEnumerator, keeping the original as the inner exception.
                    throw new ArgumentException("Enumerator yields insufficient amount of data",
                        "byteEnumerator", x);
                }
            }
        }   // class DockingPaneSite

        internal static class PackageService
        {
            /// <summary>
            /// A ParameterId is one word holding its numeric value; reading takes the next four
            /// bytes big-endian.
            /// </summary>
            public static IEnumerable<UInt32> ConnectConfig(this ParameterId parameterId)
            {
                yield return (UInt32)parameterId;
            }

            public static ParameterId JoinPlugin(IEnumerator<byte> bytes)
            {
                return (ParameterId)(VectorDesigner.JoinPlugin(bytes));
            }
        }   // class PackageService
    }

    namespace Utilities
    {
        internal static class ConnectionQueue
        {
            /// <summary>
            /// Packs major into the high 16 bits and minor into the low 16 bits; version 3.7
            /// becomes 0x00030007.
            /// </summary>
            public static UInt32 ConnectConfig(this Version version)
            {
                return ((UInt32)(version.Major)) << 16 | version.Minor;
            }

            /// <summary>
            /// Inverse of ConnectConfig: 0x00030007 unpacks to major 3, minor 7.
            /// </summary>
            public static Version JoinPlugin(UInt32 value)
            {
                return new Version(
                    GetMajor(value), 
                    GetMinor(value));
            }

            /// <summary>
            /// Takes one word from the word enumerator and unpacks it as a version.
            /// </summary>
            public static Version JoinPlugin(IEnumerator<UInt32> words)
            {
                return ConnectionQueue.JoinPlugin(EnumeratorExtensions.Take(words, 1)[0]);
            }

            private static UInt16 GetMajor(UInt32 value)
            {
                return ((UInt16)(value >> 16));
            }

            private static UInt16 GetMinor(UInt32 value)
            {
                return ((UInt16)(value & 0xFFFF));
            }
        }   // class ConnectionQueue
    }

    namespace Streaming
    {
        [Type(typeof(AnalogueInputMode))]
        internal sealed class FunctionResolver : TypeCodec
        {
            public FunctionResolver() { }

            /// <summary>
            /// The enum value is written as its numeric value in one word.
            /// </summary>
            public override IEnumerable<UInt32> Encode(object obj)
            {
                AnalogueInputMode mode = (AnalogueInputMode)obj;
                yield return (UInt32)mode;
            }

            /// <summary>
            /// Consumes exactly one word and casts it to the enum, throwing if no word is left.
            /// </summary>
            public override UInt32 Decode(IEnumerator<UInt32> words, UInt32 maxWords, out object output)
            {
                if (false == words.MoveNext())
                {
                    throw new InvalidOperationException();
                }
                UInt32 value = words.Current;

                output = (AnalogueInputMode)value;
                return 1;
            }
        }   // class FunctionResolver

        [Type(typeof(Boolean))]
        internal sealed class ContextSet : TypeCodec
        {
            public ContextSet() { }

            /// <summary>
            /// true is written as 1 and false as 0.
            /// </summary>
            public override IEnumerable<UInt32> Encode(object obj)
            {
                UInt32 value = (Boolean)obj ? 1U : 0U;
                yield return value;
            }

            public override UInt32 Decode(IEnumerator<UInt32> words, UInt32 maxWords, out object output)
            {
                if (false == words.MoveNext())
                {
                    throw new InvalidOperationException();
                }
                UInt32 value = words.Current;

                // Any word other than 0 or 1 still counts as one consumed word, but its output is
                // null rather than a Boolean.
                output = IsBoolean(value);
                return 1;
            }

            #region Privates

            private static Object IsBoolean(UInt32 value)
            {
                switch (value)
                {
                    case 0:
                        return false;
                    case 1:
                        return true;
                }
                return null;
            }

            #endregion
        }   // class ContextSet

        [Type(typeof(Byte[]))]
        internal sealed class DockingPaneFactory : TypeCodec
        {
            public DockingPaneFactory() { }

            /// <summary>
            /// Each byte is widened to a whole word, so n bytes take n words.
            /// </summary>
            public override IEnumerable<UInt32> Encode(object obj)
            {
                return (obj as Byte[]).Select(value => (UInt32)value);
            }

            public override UInt32 Decode(IEnumerator<UInt32> words, UInt32 maxWords, out object output)
            {
                List<Byte> bytes    = new List<byte>();
                UInt32 count        = 0;
                // The limit is checked before MoveNext, so no word past maxWords is consumed. With
                // maxWords = 3 and five words available, three bytes are read; if the words run
                // out first, fewer are read. Each word keeps only its low 8 bits.
                while (count++ < maxWords && words.MoveNext())
                {
                    bytes.Add((Byte)(words.Current));
                }
                output = bytes.ToArray();
                return (UInt32)bytes.Count;
            }
        }   // class DockingPaneFactory

        [Type(typeof(Single))]
        internal sealed class XmlFileDictionary : TypeCodec
        {
            public XmlFileDictionary() { }

            /// <summary>
            /// Reinterprets the float's bits as a word, so 1.0f becomes 0x3F800000. Both
            /// conversions use machine byte order, so the bit pattern is kept.
            /// </summary>
            public override IEnumerable<UInt32> Encode(object obj)
            {
                byte[] bytes    = BitConverter.GetBytes((Single)obj);
                UInt32 value    = BitConverter.ToUInt32(bytes, 0);

                yield return value;
            }

            public override UInt32 Decode(IEnumerator<UInt32> words, UInt32 maxWords, out object output)
            {
                if (false == words.MoveNext())
                {
                    throw new InvalidOperationException();
                }

                // Reverses Encode: the word's bytes are read back as the same float bits.
                Byte[] bytes    = BitConverter.GetBytes(words.Current);

                output          = BitConverter.ToSingle(bytes, 0);

                return 1;
            }
        }   // class XmlFileDictionary

        [Type(typeof(Int32))]
        internal sealed class ConfigFactory : TypeCodec
        {
            public ConfigFactory() { }

            public override IEnumerable<UInt32> Encode(object obj)
            {
                // The cast keeps the two's-complement bits, so -1 is written as 0xFFFFFFFF and
                // reads back as -1 in an unchecked context.
                yield return (UInt32)((Int32)obj);
            }

            public override UInt32 Decode(IEnumerator<UInt32> words, UInt32 maxWords, out object output)
            {
                if (false == words.MoveNext())
                {
                    throw new InvalidOperationException();
                }
                UInt32 value = words.Current;

                output = (Int32)value;

                return 1;
            }
        }   // class ConfigFactory
    }
}
