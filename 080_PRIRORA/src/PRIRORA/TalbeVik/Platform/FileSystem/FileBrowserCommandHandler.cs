#define TRACE

using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.FileSystem;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    /// <summary>
    /// Class handles the commands passed in from the DLL
    /// </summary>
    public abstract class FileBrowserCommandHandler
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FileBrowserCommandHandler", SourceLevels.Information);

        /// <summary>
        /// The current and limit dirs - only real difference between left and right.
        /// </summary>
        protected LimitDirInfo m_leftBrowseDirInfo;
        protected LimitDirInfo m_rightBrowseDirInfo;
        protected string m_highlightedPath;

        /// <summary>
        /// Empty browser indication to the DLL of the current dir.
        /// </summary>
        protected FileNavigatorAssignerArgs m_guiData;

        /// <summary>
        /// This describes if there are Left and Right directories
        /// </summary>
        protected readonly bool m_sendBothLeftAndRight;

        /// <summary>
        /// Lock to be used ALWAYS in case files are being moved during an update.
        /// </summary>
        protected readonly object m_lock = new object();

        public delegate void DirectoryContentsUpdatedHandler(object source, string dir);

        public DirectoryContentsUpdatedHandler DirUpdated;

        /// <summary>
        /// The display handle.
        /// </summary>
        private IFileBrowserDisplayHandler m_displayHandler;

        /// <summary>
        /// Access the underlying DislayHandler
        /// </summary>
        protected IFileBrowserDisplayHandler DisplayHandler
        {
            get => m_displayHandler;
            private set => m_displayHandler = value;
        }

        /// <summary>
        /// True if the UI is enabled.
        /// </summary>
        protected bool m_browserUiEnabled = true;

        /// <summary>
        /// Notify any if the command list has changed
        /// </summary>
        public EventHandler<CommandProgressEventArgs> CommandInProgressChanged;

        /// <summary>
        /// Used to create user display names based on the contents of a file.
        /// </summary>
        private readonly DisplayNameCreator m_DNC;

        /// <summary>
        /// Access underlying Name Creator
        /// </summary>
        protected DisplayNameCreator DisplayNameCreator => m_DNC;

        /// <summary>
        /// A collection of path/explanation.
        /// Paths in the list may not be renamed/deleted.
        /// </summary>
        private IEnumerable<Tuple<string,string>> m_bannedPathsInfo;

        /// <summary>
        /// Access the underlying paths
        /// </summary>
        protected IEnumerable<Tuple<string,string>> BannedPathsInfo
        {
            get => m_bannedPathsInfo;
            set => m_bannedPathsInfo = value;
        }

        /// <summary>
        /// The base path for user files.
        /// </summary>
        private string m_userTopLevelDir;

        /// <summary>
        /// Access underlying user Dir
        /// </summary>
        protected string UserTopLevelDir
        {
            get => m_userTopLevelDir;
            set => m_userTopLevelDir = value;
        }

        /// <summary>
        /// The base path for privilaged system files.
        /// </summary>
        private string m_systemTopLevelDir;

        /// <summary>
        /// Underlying system dir accessor
        /// </summary>
        protected string SystemTopLevelDir
        {
            get => m_systemTopLevelDir;
            set => m_systemTopLevelDir = value;
        }

        /// <summary>
        /// The base path for shared templates.
        /// </summary>
        private string m_userTemplatesPath;

        /// <summary>
        /// Underlying user templates accessor
        /// </summary>
        protected string UserTemplatesTopLevelDir
        {
            get => m_userTemplatesPath;
            set => m_userTemplatesPath = value;
        }

        /// <summary>
        /// The meta data manager.
        /// </summary>
        private FileMetadataReader m_mdReader;

        /// <summary>
        /// Extensions to search for when listing the contents of a directory.
        /// </summary>
        protected abstract List<string> GetExtensionFilterList();

        /// <summary>
        /// Accessor for metadata reader.
        /// </summary>
        protected FileMetadataReader MdReader
        {
            get => m_mdReader;
            set => m_mdReader = value;
        }

        /// <summary>
        /// Constructor for browser manager
        /// </summary>
        protected FileBrowserCommandHandler(IFileBrowserDisplayHandler displayHandler, DisplayNameCreator dnc, bool sendBothLeftAndRight)
        {
            DisplayHandler = displayHandler;

            m_DNC = dnc;

            m_sendBothLeftAndRight = sendBothLeftAndRight;

            var mgr = FileSystemFuncs.DiskMgr;
            mgr.DiskAddHandler += OnDiskAdded;
            mgr.DiskRemHandler += OnDiskRemoved;
        }

        /// <summary>
        /// Used to set limits on the browser.
        /// </summary>
        public void UpdateBannedPaths(string activeShowfilePath)
        {
            if (string.IsNullOrWhiteSpace(activeShowfilePath))
            {
                BannedPathsInfo = null;
                return;
            }
            BannedPathsInfo = new List<Tuple<string, string>> { new Tuple<string, string>(activeShowfilePath, "Active showfile") };
        }

        /// <summary>
        /// This is called when a change has occured on disk and this browser
        /// has been notified.
        /// </summary>
        public void DirectoryContentsChanged(object source, string changeDirPath)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, 
                "DirectoryContentsChanged: '{0}' ", changeDirPath);

            // If we are the originator, don't upload
            if (source as FileBrowserCommandHandler == this)
                return;

            // Don't upload if we are moving files around right now
            lock (m_lock)
            {
                // Both sides are normalised with GetFullPath so a relative or differently
                // formatted change path still matches the pane's current folder. The right pane is
                // compared only when two panes are sent.
                if (Path.GetFullPath(changeDirPath).Equals(m_leftBrowseDirInfo.CurPos.FullName) ||
                    (m_sendBothLeftAndRight &&
                     Path.GetFullPath(changeDirPath).Equals(m_rightBrowseDirInfo.CurPos.FullName)))
                {
                    UpdateBrowser();
                }
            }
        }

        /// <summary>
        /// Set the Browser UI.
        /// </summary>
        public void SetBrowserUiEnabled(bool uiIsEnabled)
        {
            lock (m_lock)
            {
                if (m_browserUiEnabled != uiIsEnabled)
                {
                    m_browserUiEnabled = uiIsEnabled;
                    if (m_browserUiEnabled)
                    {
                        UpdateBrowser();
                    }
                    else
                    {
                        // Hold on to your hat - create a full FileNavigatorAssignerArgs with nothing set but BrowserIsEnabled.
                        DisplayHandler.SendBrowseData(new FileNavigatorAssignerArgs { BrowserIsEnabled = m_browserUiEnabled });
                    }
                }
            }
        }

        /// <summary>
        /// Update browser views.
        /// </summary>
        public virtual void UpdateBrowser()
        {
            lock (m_lock)
            {
                if (!m_browserUiEnabled)
                {
                    DisplayHandler.SendBrowseData(new FileNavigatorAssignerArgs { BrowserIsEnabled = m_browserUiEnabled });
                    return;
                }

                try
                {
                    // Update LHS
                    UpdateLeftPane();

                    // Are we updating the RHS - only send across x files if the LHS changed
                    if (m_sendBothLeftAndRight)
                    {
                        UpdateRightPane();
                    }
                    
                    // One message carries both panes. It is sent only after both have been
                    // rebuilt, so the display never sees one pane updated and the other stale.
                    DisplayHandler.SendBrowseData(m_guiData);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateBrowser: Exception {0}", e);
                    ReportError("Error updating browser!");
                }
            }
        }

        /// <summary>
        /// Repopulate the empty browser with the left hand side.
        /// </summary>
        private void UpdateLeftPane()
        {
            // Update then our Browse Dir
            UpdateDirInfo(ref m_leftBrowseDirInfo);

            // Update host info details
            m_guiData.LhsBrowseDir = FileSystemFuncs.GetDirItem(m_leftBrowseDirInfo.CurPos);
            m_guiData.LhsBrowseDir.UpdateBrowseLimit(GetBrowseLimit(m_guiData.LhsBrowseDir));
            m_guiData.LhsDirItems = FileSystemFuncs.GetDirContents(m_leftBrowseDirInfo, GetSearchPatterns());
            AddMetadata(m_guiData.LhsDirItems);
            m_guiData.AvailableLhsDrives = FileSystemFuncs.DiskMgr.GetAvailableDrives();
            // The highlight is applied before display names are made and is consumed here. It
            // therefore lands on the first listing after the command and on no later one.
            HighlightPendingItem();
            m_guiData.LhsDirItems.ForEach(DisplayNameCreator.MakeDisplayName);
        }

        /// <summary>
        /// The search patterns for the extensions in the filter list.
        /// </summary>
        private IEnumerable<string> GetSearchPatterns()
        {
            // Each filter entry is expected to begin with the dot. For example ".zip" becomes the
            // pattern "*.zip".
            return GetExtensionFilterList().Select(extension => "*" + extension);
        }

        private void HighlightPendingItem()
        {
            if (string.IsNullOrWhiteSpace(m_highlightedPath))
                return;

            // The match is exact and case-sensitive, so a path that differs only in case or in its
            // trailing separator highlights nothing.
            DirItem item = m_guiData.LhsDirItems.FirstOrDefault(IsHighlightedItem);
            if (item != null)
                item.IsServerHighlighted = true;
            m_highlightedPath = null;
        }

        /// <summary>
        /// Repopulate the empty browser with the right hand side. 
        /// Only use if there are 2 browsers
        /// </summary>
        private void UpdateRightPane()
        {
            // Update then our Browse Dir
            UpdateDirInfo(ref m_rightBrowseDirInfo);

            // Update host info details
            m_guiData.RhsBrowseDir = FileSystemFuncs.GetDirItem(m_rightBrowseDirInfo.CurPos);
            m_guiData.RhsBrowseDir.UpdateBrowseLimit(GetBrowseLimit(m_guiData.RhsBrowseDir));
            m_guiData.RhsDirItems = FileSystemFuncs.GetDirContents(m_rightBrowseDirInfo, GetSearchPatterns());
            AddMetadata(m_guiData.RhsDirItems);
            m_guiData.AvailableRhsDrives = FileSystemFuncs.DiskMgr.GetAvailableDrives();
            m_guiData.RhsDirItems.ForEach(DisplayNameCreator.MakeDisplayName);
        }

        /// <summary>
        /// Marry the browser items up with their meta data.
        /// </summary>
        private void AddMetadata(IEnumerable<DirItem> items)
        {
            foreach (DirItem item in items)
            {
                item.ItemMetaData = MdReader.GetMetadata(item);
            }
        }

        /// <summary>
        /// Handle a command sent from the display.
        /// </summary>
        public virtual void InputFromDisplay(ValueEventArgs valEvArg)
        {
            // Any other argument type is only traced. No refresh or notification follows.
            if (!(valEvArg is FileCmdAssignerArgs cmd))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "InputFromDisplay: invalid argument.");
                return;
            }

            try
            {
                ProcessCommand(cmd);
            }
            catch (FileOpException e)
            {
                // Already a clear message - send back to the GUI.
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "FileOpException during file op {0}", e);

                ReportError(e.Message);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "Exception during file op {0}", e);

                ReportError("Error during file command!");
            }
            finally
            {
                // This runs in finally so that listeners always see the running command cleared,
                // even after a failure.
                NotifyCommandInProgress(null);
            }

            // The refresh and DirUpdated notifications run after every command, including failed
            // ones, so the display reflects any partial changes.
            UpdateBrowser();
            CallDirChanged(m_leftBrowseDirInfo.CurPos.FullName);
            if (m_sendBothLeftAndRight)
            {
                CallDirChanged(m_rightBrowseDirInfo.CurPos.FullName);
            }
        }

        /// <summary>
        /// Tell listeners which command is running, if any.
        /// </summary>
        private void NotifyCommandInProgress(FileCommand? command)
        {
            try
            {
                // Listener exceptions are swallowed so they cannot abort the file command or skip
                // the refresh.
                CommandInProgressChanged?.Invoke(this, new CommandProgressEventArgs(command));
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "Exception during OnCommandInProgress {0}", e);
            }
        }

        /// <summary>
        /// Complete an operation requested by the GUI.
        /// </summary>
        private void ProcessCommand(FileCmdAssignerArgs cmd)
        {
            NotifyCommandInProgress(cmd.FileCmd);

            switch (cmd.FileCmd)
            {
                case FileCommand.ChangeDir:
                    // FirstArgument must hold at least one entry, or First throws. The same
                    // applies to every case that uses First. An empty name in ChangeDirectory
                    // means going up one level.
                    ChangeDirectory(cmd.PaneType, cmd.FirstArgument.First());
                    break;
                case FileCommand.ChangeDisk:
                    ChangeDisk(cmd.PaneType, GetRootDir(cmd.FirstArgument.First()));
                    break;
                case FileCommand.LocateDir:
                    // GoToPath always drives the left pane, whatever PaneType is. It sets CurPos
                    // directly, and the later refresh falls back to the limit if the path does not
                    // exist.
                    m_leftBrowseDirInfo = CreateRootLimitedDirInfo(cmd.FirstArgument.First()); // Will be validated.
                    // The highlight path is the target folder combined with SecondArgument. It
                    // takes effect on the refresh that follows.
                    m_highlightedPath = cmd.SecondArgument != null
                        ? Path.Combine(cmd.FirstArgument.First(), cmd.SecondArgument)
                        : null;
                    break;
                case FileCommand.SetSystemTemplateFilesMode:
                    GoToShortcut(cmd.PaneType, SystemTopLevelDir);
                    break;
                case FileCommand.SetUserTemplateFilesMode:
                    GoToShortcut(cmd.PaneType, UserTemplatesTopLevelDir);
                    break;
                case FileCommand.SetUserFilesMode:
                    GoToShortcut(cmd.PaneType, UserTopLevelDir);
                    break;
                case FileCommand.Delete:
                    // The banned paths guard delete, move and rename. Copy is not given them
                    // because it leaves the source in place.
                    FileSystemFuncs.UserDeleteFiles(cmd.FirstArgument, BannedPathsInfo);
                    break;
                case FileCommand.Copy:
                    FileSystemFuncs.UserCopyFiles(cmd.FirstArgument, cmd.SecondArgument, GetExtensionFilterList());
                    break;
                case FileCommand.Move:
                    FileSystemFuncs.UserMoveFiles(cmd.FirstArgument, cmd.SecondArgument, BannedPathsInfo, GetExtensionFilterList());
                    break;
                case FileCommand.NewDir:
                    var newFile = FileSystemFuncs.UserCreateNewFolder(cmd.FirstArgument.First());
                    m_highlightedPath = newFile.FullName;
                    break;
                case FileCommand.Rename:
                    FileSystemFuncs.UserRenamePath(cmd.FirstArgument.First(), cmd.SecondArgument, BannedPathsInfo);
                    break;
                case FileCommand.SetAttributes:
                    FileSystemFuncs.UserSetAttributes(cmd.FirstArgument, cmd.Attributes);
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Error, Unhandled FileCommand '{0}'", cmd.FileCmd);
                    break;
            }
        }

        /// <summary>
        /// This changes the structure of a path provided into a top level at times.
        /// For example, "C:\\" will be changed to the user Dir.
        /// </summary>
        protected virtual string GetRootDir(string diskName)
        {
            // Only the first character is compared, so "C:\\" and "C:" both map the same way. An
            // empty diskName throws here.
            if (diskName[0] == FileSystemFuncs.DiskMgr.UserDataDriveName[0])
            {
                return UserTopLevelDir;
            }
            if (diskName[0] == FileSystemFuncs.DiskMgr.SystemDataDriveName[0])
            {
                return SystemTopLevelDir;
            }
            
            return diskName;
        }

        /// <summary>
        /// Get the browse limit from the parameters
        /// </summary>
        protected virtual string GetBrowseLimit(DirItem item)
        {
            // The system directory is checked before the user directory, so if one is nested in
            // the other the longer path should be tested first. This is a plain string prefix test
            // with no separator or case handling.
            if (item.ItemFullPath.StartsWith(SystemTopLevelDir))
                return SystemTopLevelDir;
            
            if (item.ItemFullPath.StartsWith(UserTopLevelDir))
                return UserTopLevelDir;
            
            return item.ItemRoot;
        }

        /// <summary>
        /// Move a pane into the given sub directory, or up one level if none is given.
        /// </summary>
        private void ChangeDirectory(BrowserPaneType pane, string dirName)
        {
            LimitDirInfo dirInfo = GetPaneDirInfo(pane);
            // An empty name ascends one level. Anything else descends into that sub directory of
            // the current position.
            dirInfo = string.IsNullOrEmpty(dirName)
                ? FileSystemFuncs.AscendBrowseDir(dirInfo)
                : FileSystemFuncs.ChangeBrowseDir(dirInfo, dirName, false);

            SetPaneDirInfo(pane, dirInfo);
        }

        /// <summary>
        /// Move a pane to one of the shortcut directories.
        /// </summary>
        private void GoToShortcut(BrowserPaneType pane, string shortcutPath)
        {
            LimitDirInfo current = GetPaneDirInfo(pane);
            // The shortcut becomes both the position and the limit, so the pane cannot go above
            // it.
            var limitDir = SetAndCheckNewLimitDirInfo(current, shortcutPath, shortcutPath);
            SetPaneDirInfo(pane, limitDir);
        }

        private void SetPaneDirInfo(BrowserPaneType pane, LimitDirInfo dirInfo)
        {
            if (pane == BrowserPaneType.LeftPane)
            {
                m_leftBrowseDirInfo = dirInfo;
            }
            else
            {
                m_rightBrowseDirInfo = dirInfo;
            }
        }

        private LimitDirInfo GetPaneDirInfo(BrowserPaneType pane)
        {
            return pane == BrowserPaneType.LeftPane ? m_leftBrowseDirInfo : m_rightBrowseDirInfo;
        }

        /// <summary>
        /// Check the new shortcut and accept if it is valid.
        /// </summary>
        private LimitDirInfo SetAndCheckNewLimitDirInfo(LimitDirInfo current, string newLimitPath, string newCurrentPath)
        {
            // Any failure returns current unchanged, so a bad shortcut leaves the pane where it
            // was.
            if (string.IsNullOrWhiteSpace(newCurrentPath))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "SetAndCheckNewLimitDirInfo: the new current path was not a valid string");
                return current;
            }

            if (string.IsNullOrWhiteSpace(newLimitPath))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "SetAndCheckNewLimitDirInfo: the new limit path was not a valid string");
                return current;
            }

            try
            {
                // Create a new LimitDirInfo.
                LimitDirInfo newDirInfo = new LimitDirInfo(newCurrentPath, newLimitPath);
                if (newDirInfo.CurPos.Exists && newDirInfo.Limit.Exists)
                    return newDirInfo;

                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "SetAndCheckNewLimitDirInfo: Non existent directory when checking: {0}", newDirInfo);
                return current; // One or other (or both doesn't exist).
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "SetAndCheckNewLimitDirInfo: Cannot switch {0}", e);
                return current;
            }
        }

        /// <summary>
        /// A disk has been added - refresh the browser.
        /// </summary>
        private void OnDiskAdded(string diskName)
        {
            lock (m_lock)
            {
                UpdateBrowser();
            }
        }

        /// <summary>
        /// A disk has been removed - move any pane that was on it back to the user drive.
        /// </summary>
        private void OnDiskRemoved(string diskName)
        {
            lock (m_lock)
            {
                // The test is a substring test on the root name, for example "E:" within "E:\\". A
                // pane on the removed disk is sent to the user drive, which GetRootDir turns into
                // the user directory.
                if (m_leftBrowseDirInfo.CurPos.Root.Name.Contains(diskName))
                {
                    ChangeDisk(BrowserPaneType.LeftPane, FileSystemFuncs.DiskMgr.UserDataDriveName);
                }

                if (m_sendBothLeftAndRight && m_rightBrowseDirInfo.CurPos.Root.Name.Contains(diskName))
                {
                    ChangeDisk(BrowserPaneType.RightPane, FileSystemFuncs.DiskMgr.UserDataDriveName);
                }

                UpdateBrowser();
            }
        }

        /// <summary>
        /// Change the drive the panes point to and reset the limit to that drive.
        /// </summary>
        protected void ChangeDisk(BrowserPaneType pane, string drivePath)
        {
            if (pane == BrowserPaneType.LeftPane)
            {
                // Position and limit are both set to the mapped root, so after a drive change the
                // pane cannot ascend above the root.
                m_leftBrowseDirInfo = new LimitDirInfo(GetRootDir(drivePath), GetRootDir(drivePath));
            }
            else
            {
                m_rightBrowseDirInfo = new LimitDirInfo(GetRootDir(drivePath), GetRootDir(drivePath));
            }
        }

        /// <summary>
        /// Create browse info positioned at the given path and limited to its root.
        /// </summary>
        private LimitDirInfo CreateRootLimitedDirInfo(string path)
        {
            var dirInfo = new DirectoryInfo(path);
            // The limit is the mapped root of the path's own drive, while CurPos keeps the full
            // requested folder.
            return new LimitDirInfo(GetRootDir(dirInfo.Root.Name), GetRootDir(dirInfo.Root.Name)) { CurPos = dirInfo };
        }

        /// <summary>
        /// Send an error to the display.
        /// </summary>
        protected void ReportError(string errorString)
        {
            // Drop any pending highlight.
            m_highlightedPath = null;
            DisplayHandler.ReportError(errorString);
        }

        /// <summary>
        /// An internal function that refreshes the dir info's in its arg.
        /// if the refreshes fail then the limit is returned for the arguments.
        /// </summary>
        protected void UpdateDirInfo(ref LimitDirInfo curDi)
        {
            // Refresh is needed because DirectoryInfo caches Exists from its first query.
            curDi.CurPos.Refresh();
            curDi.Limit.Refresh();

            // Only CurPos falls back. If the limit itself is gone, the listing that follows fails
            // and is reported by UpdateBrowser.
            if (!curDi.CurPos.Exists)
            {
                // Go as far as we can.
                curDi.CurPos = curDi.Limit;
            }
        }

        protected void CallDirChanged(string path)
        {
            DirUpdated?.Invoke(this, path);
        }

        private bool IsHighlightedItem(DirItem item)
        {
            return item.ItemFullPath.Equals(m_highlightedPath);
        }
    }
}
