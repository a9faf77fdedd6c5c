/*
 * Carries the decoded fields of a message header: protocol and compatible versions, multipart id
 * and total, part index and op code. One constructor sets only the protocol version, leaving the
 * other numbers at zero and CompatibleVersion at Version.None; the other fills every field from a
 * MultiPartMessagingId. IsVersionComprehensible defers to ProtocolVersioning to say whether the
 * protocol version can be read.
 */
using System;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    internal class MessageHeader
    {
        public readonly Version ProtocolVersion;
        public readonly UInt32 MultiPartId;

        public readonly UInt32 MultiPartTotal;

        public readonly UInt32 PartIndex;

        public readonly UInt32 OpCode;

        public readonly Version CompatibleVersion = Version.None;

        public MessageHeader( Version protocolVersion )
        {
            ProtocolVersion = protocolVersion;
        }

        public MessageHeader( Version protocolVersion, Version compatibleVersion, MultiPartMessagingId multiPartId, UInt32 partIndex, UInt32 opCode )
            : this( protocolVersion )
        {
            CompatibleVersion = compatibleVersion;
            MultiPartId = multiPartId.Id;
            MultiPartTotal = multiPartId.Total;
            PartIndex = partIndex;
            OpCode = opCode;
        }

        public Boolean IsVersionComprehensible
        {
            get { return ProtocolVersioning.VersionIsComprehensible(ProtocolVersion); }
        }
    }
}
