using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    /// <summary>
    /// The file navigator's state when it browses patch-routing files (subtype tag 239 of
    /// <see cref="FileNavigatorAssignerArgs"/>); it carries the navigator's own fields only.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class PatchRoutingFileNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
    }
}
