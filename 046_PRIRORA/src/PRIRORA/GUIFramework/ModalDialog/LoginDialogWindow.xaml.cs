/*
 * Password prompt window that owns itself to the application's main window and closes when that
 * window becomes hidden. OpenDialog blocks in ShowDialog and then sends one response to
 * ResponseCallback subscribers. That response carries the data id, Ok or Cancel, and the entered
 * password. Mouse input to the main window is turned off while the dialog runs and turned back on
 * in a finally block.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.ModalDialog
{
    public partial class LoginDialogWindow : DialogWindow, IDialog
    {
        private DisplayData m_displayData;

        public LoginDialogWindow()
        {
            InitializeComponent();
        }
	
        public LoginDialogWindow(DisplayData displayData)
        {
            InitializeComponent();

			// Owner is null when there is no main window, and then the visibility subscription is
			// skipped.
			Owner = Application.Current.MainWindow;

			if (Owner != null)
			{
				Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;

			}
            UpdateDialog(displayData);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LoginDialogWindow", SourceLevels.Information, !ProcessUtil.IsInDesignMode);

        #region IDialog Members

        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        public void UpdateDialog(DisplayData data)
        {
            m_displayData = data;
            // The window title is upper-cased, while the title label keeps the original casing.
            Title = m_displayData.TitleText.ToUpper();
            m_infoLabel.Text = m_displayData.BodyText;
            m_titleLabel.Text = m_displayData.TitleText;
        }

        public bool? OpenDialog()
        {
            bool? ret = null;
            
			try
			{
				Owner.IsHitTestVisible = false;
				
                ret = ShowDialog();
                // NOTE Check for null before invoke any Func
				ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(new DialogResponseData(m_displayData.DataId, (ret == true ? ResponseType.Ok : ResponseType.Cancel), m_passwordBox.Password)));
			}
			catch (Exception ex)
			{
			    // Exceptions from ShowDialog or from subscribers are logged and swallowed; ret
			    // keeps whatever ShowDialog had returned, or null if it threw.
			    s_trace.TraceEvent(TraceEventType.Error, 0, "ModalDialogLoginWindow.ShowWindow threw: {0}", ex);
			}
			finally
			{
				if (Owner != null)
				{
					Owner.IsHitTestVisible = true;
				}
			}

			return ret;
        }

        public void CloseDialog()
        {
            this.Owner.IsHitTestVisible = true;
            Close();
        }

        public bool DialogShowing
        {
            get
            {
                return IsVisible;
            }
        }

        #endregion

        #region private methods
        private void OwnerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!this.Owner.IsVisible)
            {
                // Closing here restores owner input before the window goes, so the blocked
                // ShowDialog call in OpenDialog returns.
                CloseDialog();
            }
        }
        #endregion

        private void m_cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void m_okButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }

        private void m_passwordTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Copies the plain text box into the password box, whose Password is the value sent in
            // the response.
            m_passwordBox.Password = m_passwordTextBox.Text;
        }
    }
}
