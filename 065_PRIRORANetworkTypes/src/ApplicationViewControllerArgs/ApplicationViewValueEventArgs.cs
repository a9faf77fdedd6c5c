/*
 * Base message identifying an application view by unique id, name, screen and liveness; the
 * display, select, setup and visibility messages derive from it. ProtoInclude tags 100 to 103 and
 * the KnownType entries let protobuf-net and DataContract write and read a subtype through a
 * base-typed reference, so a new subtype needs both attributes and an unused tag.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  /// <summary>
  /// ApplicationViewValueEventArgs contains the ApplicationName, UID and ScreenId of an application.
  /// It also contains whether the app is alive.This is ued by the Fader Application to show the app.
  /// </summary>
  [ProtoContract]
  [DataContract]
  [ProtoInclude(100, typeof(ApplicationViewDisplayValueEventArgs))]
  [ProtoInclude(101, typeof(ApplicationViewSelectValueEventArgs))]
  [ProtoInclude(102, typeof(ApplicationViewSetupValueEventArgs))]
  [ProtoInclude(103, typeof(ApplicationViewVisibilityValueEventArgs))]
  [KnownType(typeof(ApplicationViewDisplayValueEventArgs))]
  [KnownType(typeof(ApplicationViewSelectValueEventArgs))]
  [KnownType(typeof(ApplicationViewSetupValueEventArgs))]
  [KnownType(typeof(ApplicationViewVisibilityValueEventArgs))]
  public class ApplicationViewValueEventArgs : ValueEventArgs
  {
    public ApplicationViewValueEventArgs(long appUniqueId, ScreenViewMenuRootItem appName, ScreenID screenId, bool alive)
    {
      ApplicationUniqueId = appUniqueId;
      ApplicationName = appName;
      ScreenId = screenId;
      IsAlive = alive;
    }

    /// <summary>
    /// Same as the four-argument form with alive fixed to true; the setup and visibility messages
    /// build their base through this one.
    /// </summary>
    public ApplicationViewValueEventArgs(long appUniqueId, ScreenViewMenuRootItem appName, ScreenID screenId)
    {
      ApplicationUniqueId = appUniqueId;
      ApplicationName = appName;
      ScreenId = screenId;
      IsAlive = true;
    }

    public ApplicationViewValueEventArgs()
    {
    }

    #region Public Props

    /// <summary>
    /// Field numbers 1 to 4 must stay stable; subtypes can reuse numbers from 1 because
    /// protobuf-net writes each subtype's fields inside its own ProtoInclude sub-message.
    /// </summary>
    [ProtoMember(1)]
    [DataMember]
    public long ApplicationUniqueId { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public ScreenViewMenuRootItem ApplicationName { get; private set; }

    [ProtoMember(3)]
    [DataMember]
    public ScreenID ScreenId { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public bool IsAlive { get; private set; }

    #endregion Public Props

    public override string ToString()
    {
      return string.Format("{0}:{1} Sid={2} Alive={3}", ApplicationUniqueId, ApplicationName, ScreenId, IsAlive);
    }
  }
}
