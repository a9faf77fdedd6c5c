using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The settings of one device on a host. A driver announces only the fields that changed, so
    /// every field but the identity is nullable: null means "not part of this announcement".
    /// </summary>
    [ProtoContract]
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class DeviceSettings
    {
        /// <summary>
        /// A name equal to this token asks for the device's generated default name, as an empty
        /// label does for a channel.
        /// </summary>
        public const string DefaultNameToken = "";

        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type>();

        [ProtoMember(1), DataMember]
        public string Id { get; set; }

        [DataMember]
        public Classification Classification { get; set; }

        [ProtoMember(2), DataMember]
        public string Name { get; set; }

        [ProtoMember(3), DataMember]
        public int? Index { get; set; }

        [ProtoMember(4), DataMember]
        public bool? IsOnline { get; set; }

        [ProtoMember(5), DataMember]
        public bool? WasAutodetected { get; set; }

        [ProtoMember(6), DataMember]
        public bool? HostHasRx { get; set; }

        [ProtoMember(7), DataMember]
        public bool? HostHasTx { get; set; }

        /// <summary>
        /// Registers derived settings types for DataContract serialization.
        /// </summary>
        protected static void AddKnownTypes(IEnumerable<Type> types)
        {
            lock (s_knownTypes)
            {
                s_knownTypes.UnionWith(types);
            }
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                return new List<Type>(s_knownTypes);
            }
        }

        public override string ToString() => string.Format("{0} \"{1}\" [{2}]", Classification, Name, Index);
    }
}
