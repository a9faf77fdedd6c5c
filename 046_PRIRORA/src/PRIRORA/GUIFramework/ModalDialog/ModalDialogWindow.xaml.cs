/*
 * Shared modal window for progress, blocking-operation and user-prompt dialogs. The constructor
 * owns it to the main window and sets up the progress bar and buttons once from the dialog type.
 * It then fills in the text and progress, and later UpdateDialog calls change only the values that
 * differ. OpenDialog blocks in ShowDialog with main window input turned off. Each button click
 * sends Ok, Cancel, Yes or No with the current data id to ResponseCallback subscribers, and does
 * not close the window itself. CloseDialog closes the window, and it is also called when the owner
 * becomes hidden.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;
using UserPromptButtonType = PRIRORA.ModalDialogLib.UserPromptButtonType;

namespace PRIRORA.GUIFramework.ModalDialog
{
    public partial class ModalDialogWindow : DialogWindow, IDialog
    {
        private DisplayData m_displayData;

        public ModalDialogWindow(DisplayData displayData)
        {
			InitializeComponent();

			Owner = Application.Current.MainWindow;

			if (Owner != null)
			{
				Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;

			}
            // Init must run before UpdateDialog so the bar's visibility and mode are set before
            // its value is first written.
            Init(displayData); 
            UpdateDialog(displayData);
            // Keeps the window from taking activation when it is first shown.
            ShowActivated = false;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ModalDialogWindow", SourceLevels.Information, !ProcessUtil.IsInDesignMode);

        #region IDialog Members
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        private void Init(DisplayData displayData)
        {
            try
            {
                // Progress and blocking-operation dialogs show the bar; a blocking operation gets
                // an indeterminate bar, so its Progress value is not shown as a fill level.
                m_progressBar.Visibility = (displayData.Type == DialogType.Progress || displayData.Type == DialogType.BlockingOperation) ? Visibility.Visible : Visibility.Hidden;
                m_progressBar.IsIndeterminate = (displayData.Type == DialogType.BlockingOperation);

                // Buttons are revealed only for user prompts, and only for the four listed button
                // types; for anything else none of the four buttons is touched here.
                if (displayData.Type == DialogType.UserPrompt)
                {
                    switch (displayData.ButtonType)
                    {
                        case UserPromptButtonType.Ok:
                            {
                                m_okButton.Visibility = Visibility.Visible;
                                break;
                            }
                        case UserPromptButtonType.Cancel:
                            {
                                m_cancelButton.Visibility = Visibility.Visible;
                                break;
                            }
                        case UserPromptButtonType.OkCancel:
                            {
                                m_okButton.Visibility = Visibility.Visible;
                                m_cancelButton.Visibility = Visibility.Visible;
                                break;
                            }
                        case UserPromptButtonType.YesNo:
                            {
                                m_yesButton.Visibility = Visibility.Visible;
                                m_noButton.Visibility = Visibility.Visible;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ModalDialogWindow.Init threw: {0}", ex);
            }
        }

        public void UpdateDialog(DisplayData data)
        {
            try
            {
                if (data.TitleText != m_titleLabel.Text.ToUpper())
                {
                    // The title label always holds upper-cased text.
                    m_titleLabel.Text = data.TitleText.ToUpper();
                }

                if (data.BodyText != m_infoLabel.Text)
                {
                    m_infoLabel.Text = data.BodyText;
                }

                // Progress is read as a fraction and scaled to the bar's percentage, so 0.25
                // becomes 25.
                if ((data.Progress * 100.0f) != m_progressBar.Value)
                {
					m_progressBar.Value = data.Progress * 100.0f;
				}

                // Assigned last, so an update that throws keeps the previous data and its DataId
                // for the button handlers.
                m_displayData = data;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ModalDialogWindow.Update threw: {0}", ex);
            }
        }

        public bool? OpenDialog()
        {
			try
			{
				Owner.IsHitTestVisible = false;
				// ShowDialog blocks until the window closes. Owner input is turned back on by
				// CloseDialog, not here, and an exception is logged and gives null.
				return ShowDialog();
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ModalDialogWindow.ShowWindow threw: {0}", ex);
			}

			return null;
		}

		public void CloseDialog()
        {
            // Turns owner input back on before closing, undoing what OpenDialog turned off.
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
            // When the main window is hidden the dialog closes itself, which also restores input
            // to the owner.
            if (!this.Owner.IsVisible)
            {
                CloseDialog();
            }
        }

        private void OnButtonResponse(DialogResponseData responseData)
        {
            try
            {
                // Subscriber exceptions are logged and swallowed so that a failing handler does
                // not escape the click event.
                ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(responseData));
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ModalDialogWindow.OnButtonResponse threw: {0}", ex);
            }
        }
        #endregion

        private void m_okButton_Click(object sender, RoutedEventArgs e)
        {
            // Each handler tags its response with the DataId of the last display data that was
            // applied without error.
            OnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.Ok));
        }

        private void m_noButton_Click(object sender, RoutedEventArgs e)
        {
            OnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.No));
        }

        private void m_yesButton_Click(object sender, RoutedEventArgs e)
        {
            OnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.Yes));
        }

        private void m_cancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.Cancel));
        }
    }
}
