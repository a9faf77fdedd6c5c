/*
 * Requests that one application be shown or hidden on a screen, adding a Show flag as protobuf
 * field 1 of this subtype on top of the base identity fields.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  /// <summary>
  /// An ApplicationViewSelectValueEventArgs contains information for choosing to Show/Hide an application
  /// </summary>
  [ProtoContract]
  [DataContract]
  public class ApplicationViewSelectValueEventArgs : ApplicationViewValueEventArgs
  {
    public ApplicationViewSelectValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId,
                                               bool show, bool alive)
      : base(appUniqueId, name, screenId, alive)
    {
      Show = show;
    }

    /// <summary>
    /// Short form for a plain show request: the application is taken as alive and Show is set to
    /// true.
    /// </summary>
    public ApplicationViewSelectValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId)
      : base(appUniqueId, name, screenId, true)
    {
      Show = true;
    }

    /// <summary>
    /// Needed by the serializers, which fill the private setters after construction.
    /// </summary>
    public ApplicationViewSelectValueEventArgs()
    {
    }

    #region Public Props

    [DataMember]
    [ProtoMember(1)]
    public bool Show { get; private set; }

    #endregion Public Props

    public override string ToString()
    {
      return base.ToString() + string.Format(" Show={0}", Show);
    }
  }
}
