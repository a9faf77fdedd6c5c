using System;

namespace PRIRORA.ModalDialogLib {
  /// <summary>
  /// Provides the basic requirements for a modal dialog element that must be
  /// present to utilize the <code>ModalDialogManager</code>infrastructure. This
  /// is in the event the GUI tool kit does not provide the required interfaces natively.
  /// </summary>
  public interface IDialog {
    /// <summary>
    /// Occurs when dialog instance changes state (e.g., shown, hidden).
    /// </summary>
    event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

    /// <summary>
    /// Updates the dialog with the specified data.
    /// </summary>
    /// <param name="data">The data (see <seealso cref="PRIRORA.ModalDialogLib.DisplayData" />).</param>
    void UpdateDialog(DisplayData data);

    /// <summary>
    /// Opens the dialog.
    /// The dialog will attempt to open. If the Show is called for an
    /// invisible dialog, null is returned. Otherwise, the value specified
    /// by DialogResult() is returned. This function may block, the caller
    /// may call this in a task as necessary.
    /// </summary>
    ///
    /// <returns>
    /// <see langword="true" /> if this dialog should be marked as "visible",
    /// <see langword="false" /> if it should be marked as "hidden",
    /// <see langword="null" /> if it should not be visible.
    /// </returns>
    bool? OpenDialog();

    /// <summary>
    /// Closes the dialog.
    /// The dialog will close and the OpenDialog method will return null.
    /// This function shouldn't block, it simply closes the dialog from
    /// the UI thread...
    /// </summary>
    void CloseDialog();

    /// <summary>
    /// Reports whether the dialog is currently open on screen.
    /// </summary>
    bool DialogShowing { get; }
  }
}
