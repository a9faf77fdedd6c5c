using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    // The value counterpart of PrepareEventArgs. Each ProtoInclude tag is the protobuf field
    // number that marks which subclass is on the wire, so a tag must never be changed or reused
    // once peers exchange it; a new subclass takes the next free tag. Subclasses registered at run
    // time (AddKnownType, then the network utilities' ProtoBufTypeModelUtils) get numbers above
    // the highest tag here.
    [ProtoContract]
    [DataContract]
    [KnownType("GetKnownTypes")]
//PROTOINCLUDES
    public abstract class ValueEventArgs : AssignerArgs
    {
        // The known-type list that DataContractSerializer reaches through the
        // KnownType("GetKnownTypes") attribute; it also names every value type the protobuf model
        // must hold.
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type>
        {
//KNOWNTYPES
        };

        /// <summary>
        /// Registers an extra subclass for DataContract serialization and for the protobuf model.
        /// </summary>
        public static void AddKnownType(Type type)
        {
            PriroraAssert.Assert(type != null, "type != null");

            lock (s_knownTypes)
            {
                s_knownTypes.Add(type);
            }
        }

        // The KnownType attribute names this method by string, so renaming it breaks DataContract
        // serialization with no compile error.
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                return new List<Type>(s_knownTypes);
            }
        }

        /// <summary>
        /// The value as shown to the user; subclasses that carry a value override it.
        /// </summary>
        public virtual string ToDisplayString()
        {
            return string.Empty;
        }
    }
}
