/*
 * Picks which dialog implementation renders each display request for the main screen application
 * and wraps the choice with its data for the base display class. Real windows are built only when
 * the main window is visible and not minimised. Otherwise, or for a dialog type with no case here,
 * a headless dialog blocks mouse input to the main window without showing anything.
 */
using System.Diagnostics;
using System.Windows;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.ModalDialogLib;

namespace GUIFramework.ModalDialog
{
    public class MainScreenAppModalDialogDisplay : GuiAppModalDialogDisplay
    {
        public MainScreenAppModalDialogDisplay(Application mainScreenApp)
            : base(mainScreenApp)
        {
        }

        protected override DataWrapper CreateDialogDisplayWrapper(DisplayData displayData)
        {
            IDialog dialog;
            // Both checks are false when there is no main window, so that case also takes the
            // headless branch, which then gets a null window and changes no state.
            if (AppDisplayShowing() && IsNotMinimised())
            {
                switch (displayData.Type)
                {
                    case DialogType.Progress:
                    case DialogType.UserPrompt:
                    case DialogType.BlockingOperation:
                        dialog = new ModalDialogWindow(displayData);
                        break;
                    case DialogType.PasswordPrompt:
                        dialog = new LoginDialogWindow(displayData);
                        break;
                    case DialogType.SurfaceLock:
                        dialog = new SurfaceLockWindow(displayData, false, false);
                        break;
                    default:
                        //Creates a headless dialog to avoid having to mess around with conditionals elsewhere
                        dialog = new HeadlessModalDialog(m_app.MainWindow);
                        // The warning is logged only for unhandled types, not when the window is
                        // hidden or minimised.
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "CreateDialog cannot display {0}", displayData.Type);
                        break;
                }
            }
            else
            {
                dialog = new HeadlessModalDialog(m_app.MainWindow);
            }
            return new DataWrapper(dialog, displayData);
        }
    }
}
