/*
 * Stands in for a dialog without showing anything. Opening only turns off hit testing on the given
 * window and closing turns it back on, so the window ignores mouse input while DialogShowing
 * reports true.
 */
using System;
using System.Windows;
using PRIRORA.ModalDialogLib;

namespace GUIFramework.ModalDialog
{
    /// <summary>
    /// Creates a headless modal dialog to avoid having to mess around with conditionals at the point of use
    /// </summary>
    public class HeadlessModalDialog : IDialog
    {
        private readonly Window m_appWindow;
        /// <summary>
        /// Set and cleared only when a window was supplied, so it stays false for a null window.
        /// </summary>
        private bool m_dialogShowing;

        public HeadlessModalDialog(Window appWindow)
        {
            m_appWindow = appWindow;
        }

        #region IDialog Members

        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        public void UpdateDialog(DisplayData data)
        {
            //do nothing
        }

        /// <summary>
        /// Returns null at once instead of blocking, because there is no window to wait on; with a
        /// null window the call changes nothing.
        /// </summary>
        public bool? OpenDialog()
        {
            if (m_appWindow != null)
            {
                m_dialogShowing = true;
                m_appWindow.IsHitTestVisible = false;
            }
            return null;
            
        }

        /// <summary>
        /// Pairs with OpenDialog: input to the window is restored only here, so a caller that never
        /// closes leaves the window unresponsive.
        /// </summary>
        public void CloseDialog()
        {
            if (m_appWindow != null)
            {
                m_dialogShowing = false;
                m_appWindow.IsHitTestVisible = true;
            }
        }

        public bool DialogShowing
        {
            get
            {
                return m_dialogShowing;
            }
        }

        #endregion

        #region private methods
        private void RaiseResponseCallback()
        {
            ResponseCallback?.Invoke(this, null);
        }
        #endregion
    }
}
