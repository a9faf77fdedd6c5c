using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Coordinates a left (source) and right (target) file browser plus the edit-mode operation
    /// buttons; every file request is passed to the command handler rather than done here.
    /// </summary>
    public class DualPaneFileBrowserViewModel : BrowserOperationsViewModel
    {
        private bool _editMode = false;
        private bool _editModeAvailable = false;

        private readonly IFileSystemCommandHandler _fileSystemCommandHandler;
        private readonly FsNodeViewModelCreator _viewModelCreator;
        private readonly string _extraInvalidPathNameChars;

        public DualPaneFileBrowserViewModel(IFileSystemCommandHandler cmdHandler,
            FsNodeViewModelCreator nodeCreator,
            string extraInvalidPathNameChars,
            IFileSystemTreeNodeFilter filter = null,
            bool leftPanelSortingPersisted = false,
            string leftPanelCfgKey = "",
            bool rightPanelSortingPersisted = false,
            string rightPanelCfgKey = "")
        {
            _fileSystemCommandHandler = cmdHandler;
            _viewModelCreator = nodeCreator;
            _extraInvalidPathNameChars = extraInvalidPathNameChars; // chars that cannot appear in any path for any file system (e.g., like Windows *?<>|",#%" in addition to the usual / or \)
            // Must run after the fields above are set, since it passes the extra invalid
            // characters down to both panes.
            SetNewNodeHandlers(filter, leftPanelSortingPersisted, leftPanelCfgKey, rightPanelSortingPersisted, rightPanelCfgKey);
        }

        //
        //  Provide a way for the view to know if edit mode is toggled via the Down Arrow button
        //  so it can reset the button state if needed (e.g., user hits cancel button and exits the dialog).
        // 
        public EditModeEnabledChangeDelegate EditModeEnabledChangeHandler;

        //
        //  Constructor passes in the things needed for the file nav instance this VM is to function with.
        // 
        private void SetNewNodeHandlers(IFileSystemTreeNodeFilter nodeFilter,
                                        bool lhsSortingPersisted, string lhsCfgKey, bool rhsSortingPersisted, string rhsCfgKey)
        {
            // The panes are created first because the operation view models, hookups and edit-mode
            // setter below all dereference LeftFileBrowser and RightFileBrowser.
            AddChildren(new ViewModel[] // file browser children
            {
                LeftFileBrowser = new FileBrowserViewModel(PRIRORA.NetworkTypes.BrowserPaneType.LhsBrowser, lhsSortingPersisted, lhsCfgKey),
                RightFileBrowser = new FileBrowserViewModel(PRIRORA.NetworkTypes.BrowserPaneType.RhsBrowser, rhsSortingPersisted, rhsCfgKey) }
            );

            // The filter is applied to the left pane only; the right pane always shows unfiltered
            // nodes.
            if (nodeFilter != null)
            {
                LeftFileBrowser.SetNodeFilter(nodeFilter);
            }

            // Every edit operation is bound to the left pane, because checked items are read only
            // from the left browser.
            AddChildren(new ViewModel[] // file operation children
            {
                    Rename = new FileOperationViewModel(FileOperation.Rename, PRIRORA.NetworkTypes.BrowserPaneType.LhsBrowser, "Rename"),
                    Copy = new FileOperationViewModel(FileOperation.Copy, PRIRORA.NetworkTypes.BrowserPaneType.LhsBrowser, "Copy"),
                    Move = new FileOperationViewModel(FileOperation.Move, PRIRORA.NetworkTypes.BrowserPaneType.LhsBrowser, "Move"),
                    Delete = new FileOperationViewModel(FileOperation.Delete, PRIRORA.NetworkTypes.BrowserPaneType.LhsBrowser, "Delete"),
                    ToggleReadOnly = new FileOperationViewModel(FileOperation.ToggleReadOnly, PRIRORA.NetworkTypes.BrowserPaneType.LhsBrowser, "Read Only"),
            }
            );

            SetDelegatesAndHookups();
            SetupCommands();
            // Edit mode starts available with no inhibitor tokens registered.
            EditModeAvailable = true;
            LeftFileBrowser.SetExtraInvalidChars(_extraInvalidPathNameChars);
            RightFileBrowser.SetExtraInvalidChars(_extraInvalidPathNameChars);
        }

        //
        //  Provide access to the file browser VMs.
        //
        public FileBrowserViewModel LeftFileBrowser { get; private set; }
        public FileBrowserViewModel RightFileBrowser { get; private set; }

        //
        //  Provide access to the file operation VMs.
        //
        public FileOperationViewModel Rename { get; private set; }      //< Left (active) pane rename functionality.
        public FileOperationViewModel Copy { get; private set; }        //< File copy functionality. 
        public FileOperationViewModel Move { get; private set; }        //< Move/cut/paste functionality the FROM (active/select) pane to the TO pane.
        public FileOperationViewModel Delete { get; private set; }      //< Remove files in left (active) pane (same functionality as handled by the Delete key).
        public FileOperationViewModel ToggleReadOnly { get; private set; }      //< Toggle the read-only attribute of the files checked in the left (active) pane.

        public bool EditModeEnabled
        {
            get => _editMode;
            set
            {
                // Toggling reruns the availability check, so with edit mode off every edit button
                // is disabled whatever is checked.
                if (_editMode != value)
                {
                    _editMode = value;

                    LeftFileBrowser.IsAllCheckedAvailable = _editMode;
                    UpdateEditCommandsAvailability();

                    // Raised before the property change so the view can reset its toggle button
                    // before bindings refresh.
                    EditModeEnabledChangeHandler?.Invoke(_editMode);

                    OnPropertyChanged(nameof(EditModeEnabled));
                }
            }
        }

        //
        //  Multiple consumers may set their desired edit mode availability, with edit mode becoming unavailable if any consumer inhibits edit mode
        //  by calling SetEditInhibitorToken with inhibit = true.
        //
        public bool EditModeAvailable 
        {
            get => _editModeAvailable;
            private set
            {
                if (_editModeAvailable != value)
                {
                    _editModeAvailable = value;

                    OnPropertyChanged(nameof(EditModeAvailable));

                    // Losing availability forces edit mode off, which in turn disables every edit
                    // button.
                    if (!_editModeAvailable)
                    {
                        EditModeEnabled = false;
                    }
                }
            }
        }

        private string _renameStr;
        public string RenameStr
        {
            get { return _renameStr; }
            set
            {
                if (_renameStr != value)
                {
                    _renameStr = value;

                    OnPropertyChanged(nameof(RenameStr));
                }
            }
        }

        public void Update(FileNavigatorAssignerArgs e)
        {
            Enabled = e.BrowserIsEnabled;

            // When disabled, the panes keep their previous contents and FileOperationHandler
            // ignores requests.
            if (Enabled)
            {
                // Note: creation of the viewmodel happens in the main app's view model that instantiates this VM
                LeftFileBrowser.Update(_viewModelCreator.MakeSelectableFsNodeViewModel(e.LhsBrowseDir), 
                                       _viewModelCreator.MakeSelectableFsNodeVms(e.LhsDirItems));

                // Only the left pane gets selectable nodes, because the right pane serves as a
                // target and is never checked.
                RightFileBrowser.Update(_viewModelCreator.MakeFsNodeViewModel(e.RhsBrowseDir),
                                        _viewModelCreator.MakeFsNodeVms(e.RhsDirItems));

                // These are managed separately since may be need to be updated independently from either file list
                LeftFileBrowser.DiskBrowser.Update(DisplayConversion.GetSelectableDisks(e.AvailableLhsDrives, e.LhsBrowseDir));
                RightFileBrowser.DiskBrowser.Update(DisplayConversion.GetSelectableDisks(e.AvailableRhsDrives, e.RhsBrowseDir));
            }
        }

        //
        //  We need to update the enabled states when things change...
        //  
        public void UpdateEditCommandsAvailability()
        {
            // Materialised once so the checks below do not enumerate the checked items repeatedly.
            var selItems = LeftFileBrowser.CurrentCheckedItems.ToList();
            var anyAreSelected           = selItems.Any();
            // Each "all" check is guarded by anyAreSelected, because All() returns true on an
            // empty list.
            var allAreFiles              = anyAreSelected && selItems.All(i => i.IsFile);
            var quaviVelotReadOnly        = anyAreSelected && selItems.All(i => !i.IsReadOnly);
            // Rename needs exactly one checked item; it may be a directory, as long as it is not
            // read-only.
            var singleFileIsNotReadOnly  = selItems.Count == 1 && !selItems.First().IsReadOnly;

            // Move and Delete are disabled if any checked item is read-only; Copy only needs a
            // selection.
            Move.Enabled = _editMode && quaviVelotReadOnly;
            Copy.Enabled = _editMode && anyAreSelected;
            Delete.Enabled = _editMode && quaviVelotReadOnly;
            Rename.Enabled = _editMode && singleFileIsNotReadOnly;
            ToggleReadOnly.Enabled = _editMode && allAreFiles;

            if (Rename.Enabled)
            {
                // Prefers the metadata display name and falls back to the node's display name when
                // it is null or whitespace.
                var hasMeta = !string.IsNullOrWhiteSpace(selItems.First().Metadata.FileDisplayName);
                RenameStr = hasMeta ? selItems.First().Metadata.FileDisplayName : selItems.First().DisplayName;
            }
            else
            {
                // Cleared so stale text from an earlier single selection is never used for a
                // rename.
                RenameStr = "";
            }
        }

        // 
        //  Unit test or other procedural clients can call SetEditInhibitor() to inhibit edit mode until some thing is complete.
        //
        public void SetEditInhibitorToken(string token, bool inhibit)
        {
            // Tokens are kept in a set, so adding the same token twice needs only one removal, and
            // removing an unknown token does nothing.
            if (inhibit)
            {
                inhibitEditModeTokens.Add(token);
            }
            else
            {
                inhibitEditModeTokens.Remove(token);
            }

            // Edit mode is available only while no token is held.
            EditModeAvailable = inhibitEditModeTokens.Count == 0;
        }

        // BrowserOperationsViewModel impl:
        protected override void OnFileBrowserSubDirChange(BrowserPaneType browserPane, string newNodePath)
        {
            _fileSystemCommandHandler.DescendDirectory(browserPane, newNodePath);
        }

        protected void OnBrowserSelectionChange(BrowserPaneType browserPane, IEnumerable<FileSystemNodeViewModel> nodes)
        {
            UpdateEditCommandsAvailability();
        }

        protected override void OnSelectedDiskChange(BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm)
        {
            _fileSystemCommandHandler.SelectDisk(browserPane, dvm.SystemPath);
        }

        protected override void FileOperationHandler(BrowserPaneType browserPane, FileOperation fileOp)
        {
            // Drops every operation, including directory navigation, while the browser is
            // disabled.
            if (!Enabled)
            {
                return;
            }

            switch (fileOp)
            {
                default:
                    break;

                case FileOperation.Copy:
                    CopyOrMoveFilesFromLhsToRhs(false);
                    break;

                case FileOperation.Move:
                    CopyOrMoveFilesFromLhsToRhs(true);
                    break;

                case FileOperation.Delete:
                    DeleteFiles();
                    break;

                case FileOperation.Rename:
                    Rename_FileFromLhs();
                    break;

                case FileOperation.ToggleReadOnly:
                    ToggleReadOnlyAttribute();
                    break;

                case FileOperation.MakeNewDir:
                    NewDirectory(browserPane);
                    break;

                case FileOperation.GoToParentDir:
                    _fileSystemCommandHandler.AscendDirectory(browserPane);
                    break;
            }
        }

        //
        //  Note: Use FileSystemCommandHandler directly here rather than this view model's FileOperationHandler() method
        //  since acting on the button from the UI here is *not* necessarily equivalent to invoking an external automation
        //  command with the same name (e.g., automation command NewDirectory:: requesting a directory be deleted or created
        //  can act upon the inactive pane, but here the UI button just does what it says on the current panel et al.).
        // 
        private void DeleteFiles()
        {
            var selPaths = LeftFileBrowser.CurrentCheckedItems.Select(i => i.Path).ToList();

            // An empty selection is only traced, and nothing is sent to the handler.
            if (selPaths.Any())
            {
                _fileSystemCommandHandler.Delete(BrowserPaneType.LhsBrowser, selPaths);
            }
            else
            {
                Trace?.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DeleteFiles: bad path selections.");
            }
        }

        //
        //  Note: Use FileSystemCommandHandler directly here rather than this view model's FileOperationHandler() method
        //  since acting on the button from the UI here is *not* necessarily equivalent to invoking an external automation
        //  command with the same name (e.g., automation command CopyOrMoveFiles:: requesting a directory be deleted or created
        //  can act upon the inactive pane, but here the UI button just does what it says on the current panel et al.).
        // 
        private void CopyOrMoveFilesFromLhsToRhs(bool isMove)
        {
            var selPaths = LeftFileBrowser.CurrentCheckedItems.Select(i => i.Path).ToList();
            var targetPath = RightFilesTargetPath();

            // Needs both a selection and a right-pane target; if the right pane has no current
            // directory, the operation is skipped.
            if (selPaths.Any() && targetPath != null)
            {
                _fileSystemCommandHandler.CopyOrMove(BrowserPaneType.LhsBrowser, BrowserPaneType.RhsBrowser, selPaths, targetPath, isMove);
            }
            else
            {
                Trace?.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CopyOrMoveFiles: bad path selections.");
            }
        }

        private string RightFilesTargetPath()
        {
            if (RightFileBrowser.CurrentDirectoryNode != null)
            {
                // RHS current browse dir is a fine target... unless the user selected a (single) directory in RHS, then use that
                if (RightFileBrowser.CurrentHighlightedNode != null && RightFileBrowser.CurrentHighlightedNode.IsDir)
                {
                    return RightFileBrowser.CurrentHighlightedNode.Path;
                }
                else
                {
                    return RightFileBrowser.CurrentDirectoryNode.Path;
                }
            }
            else
            {
                return null;
            }
        }

        private void Rename_FileFromLhs()
        {
            var itemsSelected = LeftFileBrowser.CurrentCheckedItems.Count();
            // Rechecks the single-item rule, because the command can arrive after the selection
            // has changed.
            if (itemsSelected == 1)       // just in case
            {
                var selectedItem = LeftFileBrowser.CurrentCheckedItems.First();

                // Only the base name is editable; the original extension is always appended, so
                // "notes" on a.txt becomes "notes.txt".
                _fileSystemCommandHandler.Rename(BrowserPaneType.LhsBrowser, selectedItem.ParentPath, selectedItem.Name, RenameStr.Trim() + selectedItem.FileExtension);
            }
        }

        private void ToggleReadOnlyAttribute()
        {
            var selectedItem = LeftFileBrowser.CurrentCheckedItems.FirstOrDefault();
            if (selectedItem != null)
            {
                // The first item decides whether ReadOnly is added or removed; each checked path
                // keeps its own other flags, e.g. Archive|ReadOnly (33) becomes Archive (32).
                var makeReadOnly = !selectedItem.IsReadOnly;
                foreach (var item in LeftFileBrowser.CurrentCheckedItems.ToList())
                {
                    var itemAttrs = (System.IO.FileAttributes)(int)item.Attributes;
                    var fileAttrs = makeReadOnly ? (itemAttrs | System.IO.FileAttributes.ReadOnly) : (itemAttrs & ~System.IO.FileAttributes.ReadOnly);

                    _fileSystemCommandHandler.SetAttributes(BrowserPaneType.LhsBrowser, new List<string> { item.Path }, fileAttrs);
                }
            }
        }

        private void NewDirectory(BrowserPaneType browserPane)
        {
            // Uses the pane the request came from, so new directories go into that pane's current
            // directory with that pane's entered name.
            if (browserPane == BrowserPaneType.LhsBrowser)
            {
                _fileSystemCommandHandler.MakeDirectory(browserPane, LeftFileBrowser.CurrentDirectoryNode.Path, LeftFileBrowser.NewDirectoryName);
            }
            else
            {
                _fileSystemCommandHandler.MakeDirectory(browserPane, RightFileBrowser.CurrentDirectoryNode.Path, RightFileBrowser.NewDirectoryName);
            }
        }

        private HashSet<string> inhibitEditModeTokens = new HashSet<string>();


        //
        //  One time setup.
        // 
        private void SetupCommands()
        {
            EditModeCommand = new SimpleCommand { ExecuteDelegate = ToggleEditMode };
        }

        //
        //  Respond to commands...
        // 
        public ICommand EditModeCommand { get; private set; } //!< Toggle Edit Mode via the down arrow.

        //
        //   Handle command functionality here (also called from in-code directly).
        //
        private void FlipEditMode(object args)
        {
            EditModeEnabled = !EditModeEnabled;
        }

        //
        //  Hook up internal member delegates, about as the name suggests.
        // 
        private void SetDelegatesAndHookups()
        {
            LeftFileBrowser.ChangeToSubDirHandler                   += OnFileBrowserSubDirChange;
            RightFileBrowser.ChangeToSubDirHandler                  += OnFileBrowserSubDirChange;

            LeftFileBrowser.DiskBrowser.SelectedDiskHandler         += OnSelectedDiskChange;
            RightFileBrowser.DiskBrowser.SelectedDiskHandler        += OnSelectedDiskChange;

            LeftFileBrowser.BrowserCheckedNodesChanged              += OnBrowserSelectionChange;

            RegisterFileOperation(LeftFileBrowser.NewDirectory);
            RegisterFileOperation(RightFileBrowser.NewDirectory);
            RegisterFileOperation(LeftFileBrowser.GoToParentDir);
            RegisterFileOperation(RightFileBrowser.GoToParentDir);

            RegisterFileOperation(Rename);
            RegisterFileOperation(Copy);
            RegisterFileOperation(Move);
            RegisterFileOperation(Delete);
            RegisterFileOperation(ToggleReadOnly);
        }

        //
        //  Handle command for the Down Arrow xbap shebang functionality.
        // 
        private void ToggleEditMode(object args)
        {
            // The command parameter is not used; each invocation flips the current state.
            FlipEditMode(args);
        }
    }
}
