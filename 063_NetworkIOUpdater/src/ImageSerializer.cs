/*
 * Decides how each modal dialog is shown. Entry, Message and ChooseWithIcon dialogs get a visible
 * window. Every other dialog type gets a headless dialog tied to the main window, plus a warning
 * trace.
 */
namespace NetworkIOUpdater
{
    #region using

    using GUIFramework.ModalDialog;
    using PRIRORA.ModalDialogLib;
    using System;
    using System.Diagnostics;
    using System.Windows;

    #endregion

    internal sealed class ImageSerializer : GuiAppModalDialogDisplay
    {
        #region Constructors

        public ImageSerializer() : base(Application.Current)
        {
        }

        #endregion

        #region Overrides of ModalDialogDisplay

        protected override DataWrapper CreateDialogDisplayWrapper(DisplayData displayData)
        {
            IDialog modalDialog;

            switch (displayData.Type)
            {
                case DialogType.Entry:
                case DialogType.Message:
                case DialogType.ChooseWithIcon:
                    //Use the modal dialog window
                    modalDialog = new PRIRORA.GUIFramework.ModalDialog.ModalDialogWindow(displayData);
                    break;
                // Any dialog type not listed above ends up here, so it shows no window and only
                // logs a warning.
                default:
                    //Use the headless modal dialog display
                    modalDialog = new HeadlessModalDialog(m_app.MainWindow);
                    s_trace.TraceEvent(TraceEventType.Warning, 0, @"ModalDialogDisplay cannot display {0}", displayData.Type);
                    break;
            }


            // Pairs the chosen dialog with its display data for the base display class.
            return new DataWrapper(modalDialog, displayData);
        }

        #endregion
    }
}
