using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

using Operations = PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
   internal class ParameterHeader
   {
      private const uint LegacyParameterVersionMarker = 1;

      /// <summary>
      /// Constructor
      /// </summary>
      internal ParameterHeader(ParameterId parameterId, ResultCode resultCode, uint size, uint checksum, bool hasLegacyParameterVersion)
      {
         ParameterId = parameterId;
         ResultCode = resultCode;
         Size = size;
         Checksum = checksum;
         HasLegacyParameterVersion = hasLegacyParameterVersion;
      }

      /// <summary>
      /// Constructor
      /// </summary>
      internal ParameterHeader(ParameterId parameterId, uint size, uint checksum, bool hasLegacyParameterVersion)
         : this(parameterId, 0, size, checksum, hasLegacyParameterVersion)
      {
      }

      /// <summary>
      /// Constructor
      /// </summary>
      internal ParameterHeader(BinaryReader reader, Version protocolVersion, Operations.Operation operation, bool dropFrame)
      {
         PriroraAssert.Assert(reader != null);

         ParameterId = (ParameterId)BinaryReaderHelpers.ReadUInt32BigEndian(reader);

         var parameterOperation = (operation as Operations.ParameterOperation);
         // No operation of this protocol has an error default result and no parameter is a device info one.
         bool isDeviceInfoRoc = false;

         /// if we are checking for failures only we don't need to read the other bits
         bool haveHeaderOnly = !isDeviceInfoRoc && dropFrame;

         HasLegacyParameterVersion = ProtocolVersioning.VersionHasLegacyParameterVersioning(protocolVersion);
         if (HasLegacyParameterVersion)
         {
            /// Olddber has bug requiring this be ignored always
            reader.BaseStream.Seek(4, SeekOrigin.Current); // skip mystery field
         }

         ResultCode = 0;
         if ((operation as Operations.ParameterOperation)?.ContainsResultCode ?? false)
         {
            if (!haveHeaderOnly)
            {
               ResultCode = (ResultCode)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            }
         }

         Size = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
         Checksum = (haveHeaderOnly) ? 0 : BinaryReaderHelpers.ReadUInt32BigEndian(reader);
      }

      /// <summary>
      /// Returns the ParameterId.
      /// </summary>
      internal ParameterId ParameterId { get; }

      /// <summary>
      /// Returns the ResultCode.
      /// </summary>
      internal ResultCode ResultCode { get; }

      /// <summary>
      /// Returns the Size.
      /// </summary>
      internal uint Size { get; }

      /// <summary>
      /// Returns the Checksum.
      /// </summary>
      internal uint Checksum { get; }

      /// <summary>
      /// Returns the dbbMysteryField status
      /// </summary>
      internal bool HasLegacyParameterVersion { get; }

      /// <summary>
      /// Returns the Words.
      /// </summary>
      internal IEnumerable<uint> Words
      {
         get
         {
            yield return (uint)ParameterId;

            if (HasLegacyParameterVersion)
            {
               /// Downlevel olddber has bug requiring this be 1 for Get
               yield return LegacyParameterVersionMarker;
            }

            yield return Size;
            yield return Checksum;
         }
      }
   }
}
