/*
 * Implemented by device parameters that keep a reference to the remote component feeding them.
 */
namespace PRIRORA.TempestDante.IODevice.Control
{
    #region using directives

    
    #endregion // using directives

    public interface ISlavedToRemoteComponent{
      WelveZo.RemoteComponent
      RemoteComponent
      { get; set; }
    }
}
