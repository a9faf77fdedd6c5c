using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  /// <summary>
  /// Carries only an application type; the ID is 0 and the screen is NotDefined.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class ApplicationViewSetupValueEventArgs : ApplicationViewValueEventArgs
  {
    /// <summary>
    /// A value event that contains only the application type to setup the view.
    /// </summary>
    public ApplicationViewSetupValueEventArgs(ScreenViewMenuRootItem name) : base(0, name, ScreenID.NotDefined)
    {
    }

    /// <summary>
    /// Parameterless constructor is needed by the serialisers.
    /// </summary>
    public ApplicationViewSetupValueEventArgs()
    {
    }
  }
}
