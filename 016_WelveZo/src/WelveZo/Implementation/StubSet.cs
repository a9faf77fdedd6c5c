using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
   /// <summary>
   /// Header words placed at the start of every payload. Words and the reader constructor share one
   /// order: protocol version, device contract version only when HasLegacyParameterVersion is set,
   /// multi-part ID, total, index, opcode.
   /// </summary>
   internal class StubSet
   {
      /// <summary>
      /// Constructor
      /// </summary>
      internal StubSet(Version protocolVersion, Version deviceContractVersion, uint multiPartId, uint multiPartTotal, uint multiPartIndex, uint opCode, bool hasLegacyParameterVersion)
      {
         ProtocolVersion = protocolVersion;
         DeviceContractVersion = deviceContractVersion;
         MultiPartId = multiPartId;
         MultiPartTotal = multiPartTotal;
         MultiPartIndex = multiPartIndex;
         OpCode = opCode;
         HasLegacyParameterVersion = hasLegacyParameterVersion;
      }

      /// <summary>
      /// Constructor
      /// </summary>
      internal StubSet(Version protocolVersion, Version deviceContractVersion, uint opCode, bool hasLegacyParameterVersion)
         : this(protocolVersion, deviceContractVersion, 0, 0, 0, opCode, hasLegacyParameterVersion)
      {
      }

      /// <summary>
      /// Constructor
      /// </summary>
      internal StubSet(BinaryReader reader)
      {
         PriroraAssert.Assert(reader != null);

         // Words are read big-endian, matching how MessageComposer serializes them.
         ProtocolVersion = VersionWords.FromWord(BinaryReaderHelpers.ReadUInt32BigEndian(reader));

         bool hasDcv = ProtocolVersioning.VersionHasDeviceContractVersioning(ProtocolVersion);
         // The flag comes from the protocol version, not from the stream. When it is false, no
         // word is consumed and DeviceContractVersion stays Version.None.
         HasLegacyParameterVersion = hasDcv;
         DeviceContractVersion = Version.None;
         if (hasDcv)
         {
            DeviceContractVersion = VersionWords.FromWord(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
         }

         // These four words are always present, whatever the versioning.
         MultiPartId = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
         MultiPartTotal = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
         MultiPartIndex = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
         OpCode = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
      }

      /// <summary>
      /// Returns the ProtocolVersion.
      /// </summary>
      internal Version ProtocolVersion { get; }

      /// <summary>
      /// Returns the DeviceContractVersion.
      /// </summary>
      internal Version DeviceContractVersion { get; }

      /// <summary>
      /// Returns the MultiPartId.
      /// </summary>
      internal uint MultiPartId { get; set; }

      /// <summary>
      /// Returns the MultiPartTotal.
      /// </summary>
      internal uint MultiPartTotal { get; set; }

      /// <summary>
      /// Returns the MultiPartIndex.
      /// </summary>
      internal uint MultiPartIndex { get; set; }

      /// <summary>
      /// Returns the OpCode.
      /// </summary>
      internal uint OpCode { get; }

      /// <summary>
      /// Returns the dbbMysteryField status
      /// </summary>
      internal bool HasLegacyParameterVersion { get; }

      /// <summary>
      /// Returns the number of 32-bit integers in the stub set.
      /// </summary>
      internal uint WordCount => HasLegacyParameterVersion ? 6u : 5u;

      /// <summary>
      /// Generates a sequence of unsigned 32-bit integers to include in
      /// the message header.
      /// </summary>
      /// <returns>Sequence of integers to include in the message.</returns>
      internal IEnumerable<uint> Words
      {
         get
         {
            yield return VersionWords.ToWord(ProtocolVersion);

            if (HasLegacyParameterVersion)
            {
               yield return VersionWords.ToWord(DeviceContractVersion);
            }

            yield return MultiPartId;
            yield return MultiPartTotal;
            yield return MultiPartIndex;
            yield return OpCode;
         }
      }
   }
}
