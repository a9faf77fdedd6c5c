using System.Text;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  /// <summary>
  /// Event arguments for application availability visibility.
  /// It contains information to which Application and Screen it applies, whether it's alive, 
  /// whether its available to be shown and whether it's visible
  /// </summary>
  [ProtoContract]
  [DataContract]
  public class ApplicationViewDisplayValueEventArgs : ApplicationViewValueEventArgs
  {
    //Used by the application registration
    public ApplicationViewDisplayValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, bool alive, bool isAvailable,
                                                ScreenID screenId, ScreenID channelViewLockedId, bool isVisible)
      : base(appUniqueId, name, screenId, alive)
    {
      // Registration form: every state field comes from the caller.
      IsAvailable = isAvailable;
      ChannelViewLockedToScreenId = channelViewLockedId;
      IsVisible = isVisible;
    }

    /// <summary>
    /// Short form always marks the app alive and available, with no channel-view lock.
    /// </summary>
    public ApplicationViewDisplayValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId, bool isVisible, bool firstRegistration = false)
      : base(appUniqueId, name, screenId, true)
    {
      IsAvailable = true;
      ChannelViewLockedToScreenId = ScreenID.NotDefined;
      IsVisible = isVisible;
      FirstRegistration = firstRegistration;
    }

    /// <summary>
    /// Parameterless constructor is needed by the serialisers.
    /// </summary>
    public ApplicationViewDisplayValueEventArgs()
    {
    }

    #region Public Props

    /// <summary>
    /// Proto field numbers 1 to 4 here are separate from the base class numbers because the subtype
    /// is carried under ProtoInclude 100; do not renumber them.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public bool IsAvailable { get; private set; }

    [DataMember]
    [ProtoMember(2)]
    public ScreenID ChannelViewLockedToScreenId { get; private set; }

    [DataMember]
    [ProtoMember(3)]
    public bool IsVisible { get; private set; }

    /// <summary>
    /// FirstRegistration is true for the first registration of an application.
    /// </summary>
    [DataMember]
    [ProtoMember(4)]
    public bool FirstRegistration { get; private set; }

    #endregion Public Props

    public override string ToString()
    {
      // Base text already holds ID, name, screen and alive; they are repeated below.
      StringBuilder str = new StringBuilder(base.ToString());
      str.Append(" ");

      str.AppendLine(string.Format("Unique ID: {0},", ApplicationUniqueId));
      str.AppendLine(string.Format("Application Name: {0}, ScreenId: {1},", ApplicationName, ScreenId));
      str.AppendLine(string.Format("IsAlive: {0}, IsAvailable: {1},", IsAlive, IsAvailable));
      str.AppendLine(string.Format("Channel View LockedId: {0},", ChannelViewLockedToScreenId));
      str.AppendLine(string.Format("IsVisible: {0}, FirstRegistration: {1}", IsVisible, FirstRegistration));

      return str.ToString();
    }
  }
}
