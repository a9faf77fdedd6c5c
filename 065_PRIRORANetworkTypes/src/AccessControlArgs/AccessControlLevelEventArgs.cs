/*
 * Event payload carrying a list of access-level values, serialized through both DataContract and
 * protobuf as member 1.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [DataContract]
    [ProtoContract]
    public class AccessControlLevelEventArgs : ValueEventArgs
    {
        public AccessControlLevelEventArgs(List<AccessControlLevelValues> accessLevels)
        {
            AccessControlLevels = accessLevels;
        }

        /// <summary>
        /// The parameterless form starts with an empty list rather than null.
        /// </summary>
        public AccessControlLevelEventArgs()
        {
            AccessControlLevels = new List<AccessControlLevelValues>();
        }

        [DataMember]
        [ProtoMember(1)]
        public List<AccessControlLevelValues> AccessControlLevels { get; private set; }
    }
}
