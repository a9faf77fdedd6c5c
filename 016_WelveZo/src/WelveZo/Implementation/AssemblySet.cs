/*
 * Describes one parameter's state header, made of an id, an optional result code, a size and a
 * checksum, built from values or read as big-endian words from a stream. When reading, the
 * operation descriptor, the protocol version and whether the data came from the server decide
 * which words are present. FormatOptions gives the words back out for writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static PRIRORA.UtilsLib.BinaryReaderHelpers;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    internal class AssemblySet
    {
        /// <summary>
        /// Written into the legacy slot on output; on input that slot is skipped without being
        /// read.
        /// </summary>
        private const uint ParameterCollection = 1;

        private readonly ParameterId parameterId;
        private readonly ResultCode resultCode;
        private readonly uint size;
        private readonly uint checksum;
		private readonly bool hasLegacyParameterVersion = false;

        internal AssemblySet(ParameterId parameterId, ResultCode resultCode, uint size, uint checksum, bool hasLegacyParameterVersion)
        {
            this.parameterId = parameterId;
            this.resultCode = resultCode;
            this.size = size;
            this.checksum = checksum;
            this.hasLegacyParameterVersion = hasLegacyParameterVersion;
        }

        internal AssemblySet(ParameterId parameterId, uint size, uint checksum, bool hasLegacyParameterVersion)
            : this(parameterId, (ResultCode)0, size, checksum, hasLegacyParameterVersion) { }

        internal AssemblySet(BinaryReader reader, PRIRORA.WelveZo.Version version, Operation descriptor, bool isParameterStateFromServer)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(reader != null);
            parameterId = (ParameterId)reader.ReadUInt32BigEndian();

			var isDefaultParameterOperationResult = descriptor is ParameterOperation pd && 
				pd.DefaultResult == ParameterOperation.ReqDefaultResult.USE_DEFAULT;

			// A checksum is expected only for server data, unless the id is NONE and the
			// descriptor is a ParameterOperation that uses its default result.
			var expectChecksum = !(parameterId == ParameterId.NONE && isDefaultParameterOperationResult) &&
				isParameterStateFromServer;

			hasLegacyParameterVersion = ProtocolVersioning.VersionHasLegacyParameterVersioning(version);
			if(HasLegacyParameterVersion)
			{
				reader.BaseStream.Seek(sizeof(uint), SeekOrigin.Current);
			}

			// Read only when the descriptor reports ContainsResultCode and no checksum is
			// expected; otherwise no word is consumed and the next read is the size.
			resultCode = (descriptor as ParameterOperation)?.ContainsResultCode != true || expectChecksum
                ? (ResultCode)0 : (ResultCode)reader.ReadUInt32BigEndian();

            size = reader.ReadUInt32BigEndian();
            checksum = expectChecksum ? reader.ReadUInt32BigEndian() : 0;
        }
        
		internal ParameterId ParameterId => parameterId;
		internal ResultCode ResultCode => resultCode;
        internal uint Size => size;
        internal uint Checksum => checksum;

		internal bool HasLegacyParameterVersion => hasLegacyParameterVersion;

		internal IEnumerable<uint> FormatOptions
		{
			get{
                // Output order is id, the legacy slot if flagged, size and checksum; no result
                // code word is written.
                yield return (uint)ParameterId;
                if(HasLegacyParameterVersion)
                    yield return ParameterCollection;  
                yield return Size;
                yield return Checksum;
            }
        }
    }
}
