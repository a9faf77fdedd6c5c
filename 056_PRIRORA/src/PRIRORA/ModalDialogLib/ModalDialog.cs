using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
namespace PRIRORA.ModalDialogLib {
  /// <summary>
  /// Displays ModalDialog screens in response to negotiated client requests or
  /// provides that interface for standalone clients
  /// </summary>
  /// <seealso cref="PRIRORA.UtilsLib.Singleton{ModalDialog}" />
  public class ModalDialog : Singleton<ModalDialog> {
    /// <summary>
    /// Holds only the last manager passed to AddManager, and stays null until a manager is added.
    /// </summary>
    private ModalDialogManager mgr;
    /// <summary>
    /// Gets the modal dialog manager.
    /// </summary>
    ///
    /// <value>
    /// The dialog manager.
    /// </value>
    public ModalDialogManager DialogManager => mgr;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModalDialog"/> class.
    /// </summary>
    public ModalDialog() {
    }

    /// <summary>
    /// Initializes a standalone client dialog display system.
    /// </summary>
    ///
    /// <param name="dialogDisplay">The dialog display of the GUI.</param>
    public void InitStandAloneClient(IModalDialogDisplay dialogDisplay) {
      // A standalone client drives exactly one display.
      var stand = new StandAloneModalDialogManager(new[] {dialogDisplay});

      AddManager(stand);
    }

    /// <summary>
    /// Configures a ModalDialogManager and its associated GUI for use.
    /// </summary>
    ///
    /// <param name="manager">The manager.</param>
    public void AddManager(ModalDialogManager manager) {
      // Each call replaces the previous manager and registers a new set of diagnostic console
      // commands against it.
      mgr = manager;
      //Diagnostics
      new ModalDialogManagerDiags(mgr);
    }
  }
}
