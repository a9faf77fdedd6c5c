/*
 * Carries whether a channel view is anchored and the screen it is locked to, serializable by
 * protobuf-net (fields 1 and 2) and by DataContract.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  [DataContract]
  [ProtoContract]
  public class ApplicationViewAnchorChannelViewValueEventArgs : ValueEventArgs
  {
    public ApplicationViewAnchorChannelViewValueEventArgs(bool anchored, ScreenID lockedScreenId)
    {
      IsAnchored = anchored;
      LockedToScreenId = lockedScreenId;
    }

    /// <summary>
    /// Parameterless form lets the serializers create the object before they fill the private
    /// setters.
    /// </summary>
    public ApplicationViewAnchorChannelViewValueEventArgs()
    {
    }

    #region Public Props

    [DataMember]
    [ProtoMember(1)]
    public bool IsAnchored { get; private set; }

    [DataMember]
    [ProtoMember(2)]
    public ScreenID LockedToScreenId { get; private set; }

    #endregion Public Props

    public override string ToString()
    {
      return string.Format("IsAnchored {0}, ScreenID {1}", IsAnchored, LockedToScreenId);
    }
  }
}
