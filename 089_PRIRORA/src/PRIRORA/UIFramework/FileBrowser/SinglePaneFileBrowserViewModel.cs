/*
 * Single-pane browser wrapping one left-pane FileBrowserViewModel. Navigation, disk selection and
 * the new-folder and parent-folder operations are forwarded to the command handler rather than
 * acted on locally. Fresh directory contents, drives and the enabled state arrive through Update,
 * which rebuilds the pane's node view models with the supplied creator.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class SinglePaneFileBrowserViewModel : BrowserOperationsViewModel
    {
        private readonly IFileSystemCommandHandler _cmdHandler;
        private readonly FsNodeViewModelCreator _nodeCreator;

        private FileBrowserViewModel _fileBrowser;

        public SinglePaneFileBrowserViewModel(IFileSystemCommandHandler cmdHan, IFileSystemTreeNodeFilter filter, PresetFsNodeViewModelCreator nodeCreator, string extraInvalidPathNameChars)
        {
            _cmdHandler = cmdHan;
            _nodeCreator = nodeCreator;

            // The pane is created as Lhs, which is the only pane type OnExecuteRhsFileOperation
            // acts on.
            AddChildren(FileBrowser = new FileBrowserViewModel(BrowserPaneType.Lhs, false));
            FileBrowser.SetNodeFilter(filter);

            // Subscribes to the pane's directory and disk events and registers its two file
            // operations.
            SetupEventHandlers();

            FileBrowser.SetExtraInvalidChars(extraInvalidPathNameChars);
        }

        public FileBrowserViewModel FileBrowser
        {
            get
            {
                return _fileBrowser;
            }
            private set
            {
                _fileBrowser = value;
            }
        }

        /// <summary>
        /// Only the Lhs fields of the arguments are read; when the browser is disabled the pane
        /// keeps its previous contents.
        /// </summary>
        public void Update(FileNavigatorAssignerArgs e)
        {
            Enabled = e.BrowserIsEnabled;

            if (Enabled)
            {
                FileBrowser.Update(_nodeCreator.MakeFsNodeViewModel(e.LhsBrowseDir),
                                    _nodeCreator.MakeFsNodeVms(e.LhsDirItems));
                // GetSelectableDisks marks as selected the drive whose SystemName equals the
                // browse directory's ItemRoot.
                FileBrowser.DiskBrowser.Update(DisplayConversion.GetSelectableDisks(e.AvailableLhsDrives, e.LhsBrowseDir));
            }
        }

        protected override void OnFileBrowserSubDirChange(BrowserPaneType browserPane, string newNodePath)
        {
            _cmdHandler.DescendDirectory(browserPane, newNodePath);
        }

        protected override void OnSelectedDiskChange(BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm)
        {
            _cmdHandler.SelectDisk(browserPane, dvm.SystemPath);
        }

        protected override void FileOperationHandler(BrowserPaneType browserPane, FileOperation fileOp)
        {
            // Operations are ignored while disabled.
            if (!Enabled)
            {
                return;
            }

            // Any other operation falls through without action.
            switch (fileOp)
            {
                case FileOperation.GoToParentDir:

                    _cmdHandler.AscendDirectory(browserPane);
                    break;

                case FileOperation.MakeNewDir:
                    OnExecuteRhsFileOperation(browserPane);
                    break;
            }
        }

        private void OnExecuteRhsFileOperation(BrowserPaneType windowID)
        {
            // Requests for any pane other than Lhs are dropped.
            if (windowID != BrowserPaneType.Lhs)
            {
                return;
            }

            // Folder is requested in the pane's current directory using the pane's
            // NewDirectoryName.
            _cmdHandler.MakeDirectory(windowID, FileBrowser.CurrentDirectoryNode.Path, FileBrowser.NewDirectoryName);
        }

        private void SetupEventHandlers()
        {
            FileBrowser.ChangeToSubDirHandler += OnFileBrowserSubDirChange;
            FileBrowser.DiskBrowser.SelectedDiskHandler += OnSelectedDiskChange;

            // These two registrations match the two cases FileOperationHandler handles.
            RegisterFileOperation(FileBrowser.NewDirectory);
            RegisterFileOperation(FileBrowser.GoToParentDir);
        }
    }
}
