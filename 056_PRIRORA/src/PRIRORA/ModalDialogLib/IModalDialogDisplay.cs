using System;

namespace PRIRORA.ModalDialogLib {
  /// <summary>
  /// Raised with the display data of the dialog whose state changed.
  /// </summary>
  public delegate void DialogStatusChangeEventHandler(DisplayData displayData);

  /// <summary>
  /// Defines the basic requirements for the display interface in the GUI.
  /// 
  /// This interface provides the pieces necessary so that a dialog display (GUI)
  /// can receive direction from a dialog manager(brains) on how to display
  /// indivudual dialogs.  This supplies the eyes, ears and nerves for the brains.
  /// </summary>
  public interface IModalDialogDisplay {
    /// <summary>
    /// Occurs when the manager requests a change of state
    /// of the associated modal dialog by id.
    /// </summary>
    event DialogStatusChangeEventHandler DialogStatusChange;

    /// <summary>
    /// Occurs when a response is initiated back the from this instance.
    /// </summary>
    event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

    /// <summary>
    /// Display a dialog with the specified ID and data.
    /// </summary>
    ///
    /// <param name="displayData">information regarding the dialog properties for display</param>
    void Display(DisplayData displayData);

    /// <summary>
    /// Hide the dialog with the specified ID.
    /// </summary>
    ///
    /// <param name="id">Dialog id</param>
    void Hide(Guid id);
  }
}
