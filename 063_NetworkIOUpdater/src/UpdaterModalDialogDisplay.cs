/*
 * Decides how each modal dialog is shown. Error, Warning and QuestionYesNo dialogs get a
 * ModalDialogWindow built from the display data. Any other type gets a HeadlessModalDialog tied to
 * the application's main window, plus a warning trace.
 */
using System.Diagnostics;
using System.Windows;
using GUIFramework.ModalDialog;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;

namespace NetworkIOUpdater
{
    internal sealed class UpdaterModalDialogDisplay : GuiAppModalDialogDisplay {

        public UpdaterModalDialogDisplay() : base(Application.Current) {
        }

        #region Methods
        protected override DispatcherModalDialogDisplay.DataWrapper CreateDialogDisplayWrapper(DisplayData displayData)
        {
            IDialog dialog = null;
            switch (displayData.Type)
            {
                case DialogType.Error:
                case DialogType.Warning:
                case DialogType.QuestionYesNo:
                    dialog = new ModalDialogWindow(displayData);
                    break;

                default:
                    // A type outside the three cases above still yields a wrapper, so the caller
                    // always receives a result, but the type is logged as one that cannot be
                    // displayed.
                    dialog = new HeadlessModalDialog(m_app.MainWindow);
                    DispatcherModalDialogDisplay.s_trace.TraceEvent(TraceEventType.Warning, 0, "ModalDialogDisplay cannot display {0}", displayData.Type);
                    break;
            }

            return new DispatcherModalDialogDisplay.DataWrapper(dialog, displayData);
        }
        #endregion
    }
}
