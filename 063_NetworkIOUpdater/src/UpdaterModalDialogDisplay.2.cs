using GUIFramework.ModalDialog;

using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.ModalDialogLib;

using System.Windows;

using System.Diagnostics;


namespace NetworkIOUpdater
{
    /// <summary>
    /// Sends modal dialog requests to WPF windows owned by the current Application.
    /// </summary>
    sealed class UpdaterModalDialogDisplay : GuiAppModalDialogDisplay
    {
        /// <summary>
        /// Create a new object to allow requests to be displayed as dialogs.
        /// </summary>
        public UpdaterModalDialogDisplay()
            : base(Application.Current)
        {
        }

        /// <summary>
        /// Return a DataWrapper with a corresponding IDialog for the given
        /// DisplayData object.
        /// </summary>
        /// <param name="displayData">The data for the dialog to be displayed.</param>
        /// <returns>DataWrapper with an appropriate dialog.</returns>
        protected override DispatcherModalDialogDisplay.DataWrapper CreateDialogDisplayWrapper(DisplayData displayData)
        {
            IDialog dialogWindow;

            switch (displayData.Type)
            {
                // Only these dialog types get a visible window. Any other type falls through to a
                // headless dialog and logs a warning.
                case DialogType.Progress:
                case DialogType.UserPrompt:
                case DialogType.BlockingOperation:
                    dialogWindow = new ModalDialogWindow(displayData);
                    break;
                // NOTE: Headless dialogs particularly suited to middleware,
                // which may not explicitly run a main window.
                // This Dispatcher will run on the application's MainWindow.
                case DialogType.SurfaceLock:
                default:
                    // The headless dialog is attached to MainWindow, so it relies on the main
                    // window having been set by the time a dialog is requested.
                    dialogWindow = new HeadlessModalDialog(m_app.MainWindow);
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        "ModalDialogDisplay cannot display {0}", displayData.Type);
                    break;
            }
            return new DataWrapper(dialogWindow, displayData);
        }
    }
}
