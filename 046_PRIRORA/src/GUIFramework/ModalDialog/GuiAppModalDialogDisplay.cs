/*
 * Base for modal dialog displays tied to a WPF Application. The application's dispatcher is handed
 * to the base class, and its main window decides whether dialogs may be shown and gets focus back
 * when a dialog ends.
 */
using System.Windows;
using PRIRORA.ModalDialogLib;

namespace GUIFramework.ModalDialog
{
    public abstract class GuiAppModalDialogDisplay : DispatcherModalDialogDisplay
    {
        protected readonly Application m_app;

        protected GuiAppModalDialogDisplay(Application app)
            : base(app.Dispatcher)
        {
            m_app = app;
        }

        protected override bool AppDisplayShowing()
        {
            return (m_app.MainWindow != null) && (m_app.MainWindow.IsVisible);
        }

        protected bool IsNotMinimised()
        {
            return (m_app.MainWindow != null) &&
                   (m_app.MainWindow.WindowState != WindowState.Minimized);
        }

        protected override void OnDialogShowEnded()
        {
            // The null-conditional yields null when there is no main window, so comparing with
            // false skips focusing instead of throwing.
            if (m_app.MainWindow?.IsKeyboardFocusWithin == false)
            {
                //if the focus is not on this window, we will put the focus on to it
                m_app.MainWindow.Focus();
            }
        }
    }
}
