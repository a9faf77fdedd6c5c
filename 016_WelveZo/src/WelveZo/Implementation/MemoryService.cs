/*
 * Holds the header of one parameter: its id, result code, size, checksum, and whether a legacy
 * version word follows the id. It is built either from given values or by reading words from a
 * stream, and Words writes it back out in stream order.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal class MemoryService
    {
        private const uint LegacyParameterVersion = 1;
        
        private readonly ParameterId parameterId;
        
        private readonly ResultCode resultCode;
        
        private readonly uint size;

        private readonly uint checksum;
        
        private readonly bool hasLegacyParameterVersion;

        internal MemoryService(ParameterId parameterId, ResultCode resultCode, uint size, uint checksum, bool legacyParameterVersion)
        {
            this.parameterId = parameterId;
            this.resultCode = resultCode;
            this.size = size;
            this.checksum = checksum;
            hasLegacyParameterVersion = legacyParameterVersion;
        }

        internal MemoryService(ParameterId parameterId, uint size, uint checksum, bool legacyParameterVersion)
            : this(parameterId, default(ResultCode), size, checksum, legacyParameterVersion)
        {
        }

        /// <summary>
        /// The stream order is the id, an optional legacy version word, an optional result code,
        /// the size and an optional checksum. For example, with legacy versioning,
        /// ContainsResultCode true and hasResultCode false, five words are consumed, counting the
        /// skipped version word. With hasResultCode true, three words are consumed and Checksum is
        /// 0.
        /// </summary>
        internal MemoryService(BinaryReader reader, Version version, Operation operation, bool legacyParameterVersion)
        {
            PriroraAssert.Assert(reader != null);
            parameterId = (ParameterId) reader.ReadUInt32BigEndian();
            // This reads the ParameterId property, so it needs the id that was read just above.
            bool hasResultCode = !((operation as ParameterOperation)?.DefaultResult == Result.UnknownParameter &&
                    ParameterId == 0) && legacyParameterVersion;
            // This comes from the protocol version and not from the legacyParameterVersion
            // argument, which only feeds hasResultCode.
            hasLegacyParameterVersion = ProtocolVersioning.VersionHasLegacyParameterVersioning(version);
            if (HasLegacyParameterVersion)
            {
                // The version word is skipped without being read, and Words writes it back as
                // LegacyParameterVersion.
                reader.BaseStream.Seek(sizeof(uint), SeekOrigin.Current);
            }
            resultCode = 0;
            if ((operation as ParameterOperation)?.ContainsResultCode == true && !hasResultCode)
            {
                resultCode = (ResultCode) reader.ReadUInt32BigEndian();
            }
            size = reader.ReadUInt32BigEndian();
            checksum = hasResultCode ? 0 : reader.ReadUInt32BigEndian();
        }

        internal ParameterId ParameterId
        {
            get { return parameterId; }
        }

        internal ResultCode ResultCode
        {
            get
            {
                return resultCode;
            }
        }

        internal uint Size
        {
            get { return size; }
        }

        internal uint Checksum
        {
            get { return checksum; }
        }
        
        internal bool HasLegacyParameterVersion
        {
            get
            {
                return hasLegacyParameterVersion;
            }
        }
        
        /// <summary>
        /// Always emits Size and Checksum and never a result code, whatever the reading constructor
        /// consumed.
        /// </summary>
        internal IEnumerable<uint> Words
        {
            get
            {
                yield return (uint) ParameterId;
                if (HasLegacyParameterVersion)
                {
                    yield return LegacyParameterVersion;
                }
                yield return Size;
                yield return Checksum;
            }
        }
    }
}
