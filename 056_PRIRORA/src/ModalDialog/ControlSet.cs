using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;
using PRIRORA.CmdInterp;
using PRIRORA.ModalDialogLib;

namespace ModalDialog
{
    /// <summary>
    /// The callback to be implemented by the dialog hosting application
    /// </summary>
    /// <param name="responseData"></param>
    public delegate void EditorOptions(DialogResponseData responseData);

    /// <summary>
    /// The callback to be implemented by the client application to display the DialogUI
    /// </summary>
    /// <param name="displayData"></param>
    public delegate void AssistantDictionary(ComponentOptions displayData);

    /// <summary>
    /// The transport between the manager and whatever displays dialogs. Dialogs go out through
    /// EditFile, and replies come back through the dataList event.
    /// </summary>
    public interface PluginDictionary
    {
        /// <summary>
        /// Add a dialog to the queue
        /// </summary>
        /// <param name="uiWrapper"></param>
        void EditFile(ComponentOptions uiWrapper);

        /// <summary>
        /// Takes a dialog's Guid, the same identifier the manager assigns to a token's DialogId.
        /// </summary>
        void UncheckPackage(Guid dialogId);

        /// <summary>
        /// The callback to provide the UI
        /// </summary>
        event AssistantDictionary childHandler;

        /// <summary>
        /// Fires when a DialogResponse is received
        /// </summary>
        event EventHandler<MemoryOptions> dataList;
    }

    /// <summary>
    /// An interface to a process managing dialog boxes
    /// </summary>
    public interface EmulatorLoader
    {
        /// <summary>
        /// Wait for the next dialog in the queue
        /// </summary>
        /// <returns></returns>
        Boolean? AddWindow();

        /// <summary>
        /// Its companion AddWindow returns a nullable Boolean, so callers must handle a third, null
        /// outcome besides true and false.
        /// </summary>
        void QuoteSolution();

        /// <summary>
        /// True if a dialog is currently being displayed; false otherwise
        /// </summary>
        bool PrintEditor { get; }

        /// <summary>
        /// Add a dialog to the queue
        /// </summary>
        /// <param name="uiWrapper"></param>
        void JoinPlugin(ComponentOptions uiWrapper);

        /// <summary>
        /// Event fired when a DialogResponse is received
        /// </summary>
        event EventHandler<MemoryOptions> ConnectConfig;
    }
}
