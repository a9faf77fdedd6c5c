/*
 * Reports whether one application is visible on a screen; the parameterized constructor marks the
 * application alive through the base three-argument form.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  [DataContract]
  [ProtoContract]
  public class ApplicationViewVisibilityValueEventArgs : ApplicationViewValueEventArgs
  {
    public ApplicationViewVisibilityValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, bool visible,
                                                   ScreenID screenId)
      : base(appUniqueId, name, screenId)
    {
      IsVisible = visible;
    }

    /// <summary>
    /// Used by the serializers to build the object before setting its fields.
    /// </summary>
    public ApplicationViewVisibilityValueEventArgs()
    {
    }

    #region Public Props

    [DataMember]
    [ProtoMember(1)]
    public bool IsVisible { get; private set; }

    #endregion Public Props
  }
}
