/*
 * Holds one file operation, the pane it acts on and its button label, and exposes a command that
 * passes (PaneType, operation) to FileOperationHandler, but only while Enabled is true; the
 * dual-pane browser turns Enabled on and off from edit mode and the checked items.
 */
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    ///  Model for a FileOperation.
    /// </summary>
    public class FileOperationViewModel : ViewModel
    {
        public FileOperationViewModel(FileOperation fo, BrowserPaneType paneType, string uiName) : base()
        {
            _fileOp         = fo;
            PaneType        = paneType;
            UIName          = uiName;
            // Gating is done through Enabled inside SelectLine, not through a CanExecute delegate.
            Command         = new SimpleCommand { ExecuteDelegate = SelectLine, CanExecuteDelegate = null };
        }

        public BrowserPaneType PaneType { get; private set; }

        public FileOperation Operation => _fileOp;

        public string UIName { get; private set; }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                     _enabled = value;
                    OnPropertyChanged(nameof(Enabled));
                }
            }
        }

        public ICommand Command { get; private set; }

        private bool _enabled = false;
        private readonly FileOperation _fileOp;

        //
        //  Clients can hook into file operations via this delegate.
        // 
        public FileOperationDelegate FileOperationHandler;

        /// <summary>
        /// Does nothing while disabled or when no handler is attached; args is ignored.
        /// </summary>
        private void SelectLine(object args)
        {
            if (Enabled)
            {
                FileOperationHandler?.Invoke(PaneType, _fileOp);
            }
        }
    }
}
