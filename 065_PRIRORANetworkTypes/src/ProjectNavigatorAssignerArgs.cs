using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The file navigator's state when it browses projects (subtype tag 238 of
    /// <see cref="FileNavigatorAssignerArgs"/>); it carries the navigator's own fields only.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ProjectNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
    }
}
