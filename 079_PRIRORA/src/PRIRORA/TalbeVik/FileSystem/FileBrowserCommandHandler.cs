namespace PRIRORA.TalbeVik.FileSystem
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.Severity;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Common code used for file browser for operating on file system which is
    /// platform specific. Gui will see abstractions of file system as supplied
    /// by inherited classes.
    /// 
    /// </summary>
    public abstract class FileBrowserCommandHandler
    {
		/// <summary>Event handler registered to be called when contents of a directory has changed</summary>
		public delegate void DirectoryContentsUpdatedHandler(object source, string dir);

		/// <summary>Called when the contents of a browsed directory have changed.</summary>
		public DirectoryContentsUpdatedHandler DirUpdated;

        /// <summary>Called when a file command starts or finishes.</summary>
        public EventHandler<CommandProgressEventArgs> CommandInProgressChanged;

        /// <summary>Filesystem tracing.</summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FileBrowserCommandHandler", SourceLevels.Information);

        /// <summary>Backing store for DisplayHandler property.</summary>
        private IFileBrowserDisplayHandler displayHandler;

        /// <summary>Backing store for DisplayNameCreator property.</summary>
        private readonly DisplayNameCreator displayNameCreatorFunc;

        /// <summary>Backing store for BannedPaths property.</summary>
        private IEnumerable<Tuple<string, string>> bannedPaths;

        /// <summary>Backing store for the current top level user directory</summary>
        private string userTopLevelDir;

        /// <summary>Backing store for the system wide top level directory</summary>
        private string sysTopLevelDir;

        /// <summary>Backing store for the user templates for top level directory</summary>
        private string userTemplatesTopLevelDir;

        /// <summary>Metadata reader for the file system</summary>
        private FileMetadataReader mdReader;

        /// <summary>lock for multi threaded access to protected members</summary>
        protected readonly object m_lock = new object();

        /// <summary>backing store for browsable left and right paths</summary>
        protected LimitDirInfo m_leftBrowseDirInfo;

        /// <summary>backing store for browsable left and right paths</summary>
        protected LimitDirInfo m_rightBrowseDirInfo;

        /// <summary>highlighted path when updating the browse data (empty if left alone!)</summary>
        protected string m_highlightedPath;

        /// <summary>owned navigator data reply</summary>
        protected FileNavigatorAssignerArgs m_guiData;

        /// <summary>true if the user can browse</summary>
        protected bool m_browserUiEnabled = true;

        /// <summary>sends both left and right</summary>
        protected readonly bool m_sendBothLeftAndRight;

        /// <summary>
        /// Gets or sets the display handler for the common file system browser.
        /// Can only be set once.
        /// </summary>
        protected IFileBrowserDisplayHandler DisplayHandler
        {
            get { return this.displayHandler; }
            private set { this.displayHandler = value; }
        }

        /// <summary>
        /// Gets the display name label creator. Can only be set once.
        /// </summary>
        protected DisplayNameCreator DisplayNameCreator
        {
            get { return this.displayNameCreatorFunc; }
        }

        /// <summary>
        /// Gets or sets the paths which cannot be changed by the user via the file system
        /// e.g. current showfile, console.cs.
        /// </summary>
        protected IEnumerable<Tuple<string, string>> BannedPathsInfo 
        {
            get { return this.bannedPaths; }
            set { this.bannedPaths = value; }
        }

        /// <summary>
        /// Gets or sets The current top level user directory which can be modified 
        /// by a user during the session without restarting.  
        /// Provided to users to ensure that they do not modify the true root while still 
        /// allowing maximum filesystem flexibility. The GUI file browser 
        /// only allows access to the current UserTopLevelDirectory and its children as 
        /// per the standard user folder access level.
        /// </summary>
        protected string UserTopLevelDir
        {
            get { return this.userTopLevelDir; }
            set { this.userTopLevelDir = value; }
        }

        /// <summary>
        /// Gets or sets The SYSTEM wide top level directory which cannot be modified 
        /// by a standard user during the session without restarting. Provided to users to 
        /// ensure that they do not modify the true SYSTEM root while still 
        /// allowing maximum filesystem flexibility. The GUI file browser only allows
        /// access to the full SYSTEM Top Level Directory and its children as per the 
        /// admin user folder access level.
        /// </summary>
        protected string SystemTopLevelDir
        {
            get { return this.sysTopLevelDir; }
            set { this.sysTopLevelDir = value; }
        }

        /// <summary>
        /// Gets or sets the SYSTEM wide top level directory for TEMPLATES which cannot be modified 
        /// by a standard user during the session without restarting. Provided to users to 
        /// ensure that they do not modify the true SYSTEM root while still 
        /// allowing maximum filesystem flexibility. The GUI file browser only allows
        /// access to the full SYSTEM Top Level Directory and its children as per the 
        /// admin user folder access level.
        /// </summary>
        protected string UserTemplatesTopLevelDir
        {
            get { return this.userTemplatesTopLevelDir; }
            set { this.userTemplatesTopLevelDir = value; }
        }

        /// <summary>
        /// Gets or sets the reader for the metadata get request.
        /// </summary>
        protected FileMetadataReader MdReader
        {
            get { return this.mdReader; }
            set { this.mdReader = value; }
        }

        /// <summary>
        /// Provides the common constructor for file browser function parameters
        /// All inherited file browser must take in the three parameters
        /// from their derived constructors. A Gui and Fsbrowser do not have to be linked
        /// since the Gui has the communications object.
        /// </summary>
        /// <param name="displayHandler">A reference to a gui which supports a file browser.</param>
        /// <param name="dnc">The display name creator e.g. for fader device name.</param>
		/// <param name="sendBothLeftAndRight">true if send dual browse data</param>
		protected FileBrowserCommandHandler(IFileBrowserDisplayHandler displayHandler, DisplayNameCreator dnc, bool sendBothLeftAndRight)
        {
            // initialise any member fields from parameters
            this.DisplayHandler = displayHandler;
            this.displayNameCreatorFunc = dnc;
            m_sendBothLeftAndRight = sendBothLeftAndRight;

            // Both disk handlers take m_lock, so disk arrival and removal are serialised with
            // browse updates and enabling or disabling.
            FileSystemFuncs.DiskMgr.DiskAddHandler += this.OnDiskAdded;
            FileSystemFuncs.DiskMgr.DiskRemHandler += this.OnDiskRemoved;
        }

        /// <summary>
        /// Updates banned path info from the active showfile name e.g. C:\showfiles\active.proj
        /// </summary>
        /// <param name="activeShowfilePath">C:\showfiles\active.proj or similar.</param>
        /// <remarks>
        /// If activeShowfilePath is null or empty then the actually activeShowFilePath will be set to null.
        /// </remarks>
        public void UpdateBannedPaths(string activeShowfilePath)
        {
            // this message is for the active showfile.
            if (string.IsNullOrWhiteSpace(activeShowfilePath))
            {
                // With no active showfile, Delete, Move and Rename receive null banned paths.
                this.BannedPathsInfo = null;
            }
            else
            {
                // The path is stored as given, without normalisation.
                this.BannedPathsInfo = new List<Tuple<string, string>> 
                { 
                    new Tuple<string, string>(activeShowfilePath, "Active showfile") 
                };
            }
        }

        /// <summary>
        /// Event listener called when a given directory contents changed
        /// </summary>
        /// <param name="source">Source of event (could be us)</param>
        /// <param name="changeDirPath">dir that changed</param>
        public void DirectoryContentsChanged(object source, string changeDirPath)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "DirectoryContentsChanged: '{0}' ", changeDirPath);

            // we are the source so don't take any notice
            if (source as FileBrowserCommandHandler == this)
            {
                return;
            }
            
            lock (this.m_lock)
            {
                // should we send an update?
                if (Path.GetFullPath(changeDirPath).Equals(this.m_leftBrowseDirInfo.CurPos.FullName)
                    || (this.m_sendBothLeftAndRight
                        && Path.GetFullPath(changeDirPath).Equals(this.m_rightBrowseDirInfo.CurPos.FullName)))
                {
                    this.UpdateBrowser();
                }
            }
        }

        /// <summary>
        /// Sets whether the GUI browser is user enabled or not.
        /// </summary>
        /// <param name="uiIsEnabled">True if user can browse.</param>
        public void SetBrowserUiEnabled(bool uiIsEnabled)
        {
            lock (this.m_lock)
            {
                this.m_browserUiEnabled = uiIsEnabled;

                if (this.m_browserUiEnabled)
                {
                    this.UpdateBrowser();
                }
                else // just send empty browse data to broadcast we are disabled
                {
                    // A fresh args object carrying only the disabled flag is sent, so stale
                    // listings in m_guiData are not broadcast.
                    this.DisplayHandler.SendBrowseData(new FileNavigatorAssignerArgs { BrowserIsEnabled = this.m_browserUiEnabled });
                }
            }
        }

        /// <summary>
        /// Send another set of browse data to the client.
        /// </summary>
        public virtual void UpdateBrowser()
        {
            lock (this.m_lock)
            {
                if (!this.m_browserUiEnabled)
                {
                    // While disabled, refresh requests only re-announce the disabled state.
                    this.DisplayHandler.SendBrowseData(new FileNavigatorAssignerArgs { BrowserIsEnabled = this.m_browserUiEnabled });
                    return;
                }

                // On failure nothing is sent. m_guiData may still hold a refreshed left pane
                // beside a stale right pane until the next successful update.
                try
                {
                    this.UpdateLeftPane();
                    
                    if (m_sendBothLeftAndRight)
                    {
                        this.UpdateRightPane();
                    }

                    this.DisplayHandler.SendBrowseData(this.m_guiData);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateBrowser: Exception {0}", e);
                    this.ReportError("Error updating browser!");
                }
            }
        }

        /// <summary>
        /// Updates the left pane browse data for the gui.
        /// </summary>
        private void UpdateLeftPane()
        {
            // refresh our info when updating the browse data
            this.UpdateDirInfo(ref this.m_leftBrowseDirInfo);

            // UpdateDirInfo must run first so that a deleted current directory has already fallen
            // back to its limit before it is listed.
            this.m_guiData.LhsBrowseDir = FileSystemFuncs.GetDirItem(this.m_leftBrowseDirInfo.CurPos);
            this.m_guiData.LhsBrowseDir.UpdateBrowseLimit(this.GetBrowseLimit(this.m_guiData.LhsBrowseDir));

            this.m_guiData.LhsDirItems = FileSystemFuncs.GetDirContents(this.m_leftBrowseDirInfo, this.GetExtensionPatterns());
            // Metadata is read only for files, not directories. MdReader must be set before any
            // refresh that lists files, or a NullReferenceException surfaces as the generic
            // browser error.
            this.AddMetadata(this.m_guiData.LhsDirItems);
            this.m_guiData.AvailableLhsDrives = FileSystemFuncs.DiskMgr.GetAvailableDrives();

            // must happen after LhsDirItems is assigned.
            this.HighlightServerPath();

            // label items in left dir
            this.m_guiData.LhsDirItems.ForEach(this.DisplayNameCreator.MakeDisplayName);
        }

        /// <summary>
        /// Sets up the list of extensions to be supported for that platform. Use common set for M8000/Titan.
        /// </summary>
        protected abstract List<string> GetExtensionFilterList();

        /// <summary>
        /// Gets the wildcard patterns for the supported extensions.
        /// </summary>
        private IEnumerable<string> GetExtensionPatterns()
        {
            // Each filter entry is prefixed with a wildcard, so entries are expected to carry
            // their dot: ".txt" gives "*.txt".
            return this.GetExtensionFilterList().Select(f => "*" + f);
        }

        /// <summary>
        /// Sets the highlight flag on the left directory item matching the highlighted path. 
        /// </summary>
        private void HighlightServerPath()
        {
            if (string.IsNullOrWhiteSpace(this.m_highlightedPath))
            {
                return;
            }

            // The match is exact and ordinal against ItemFullPath, and only the first match is
            // flagged.
            DirItem pathStayHere = this.m_guiData.LhsDirItems.FirstOrDefault(this.IsHighlightedItem);

            if (pathStayHere != null)
            {
                pathStayHere.IsServerHighlighted = true;
            }

            // The highlight is used for one left-pane refresh only and is cleared whether or not a
            // matching item was found. The right pane is never highlighted.
            this.m_highlightedPath = null;
        }

        /// <summary>
        /// Updates the right pane browse data for the gui.
        /// </summary>
        private void UpdateRightPane()
        {
            // refresh our info when updating the browse data
            this.UpdateDirInfo(ref this.m_rightBrowseDirInfo);

            this.m_guiData.RhsBrowseDir = FileSystemFuncs.GetDirItem(this.m_rightBrowseDirInfo.CurPos);
            this.m_guiData.RhsBrowseDir.UpdateBrowseLimit(this.GetBrowseLimit(this.m_guiData.RhsBrowseDir));

            this.m_guiData.RhsDirItems = FileSystemFuncs.GetDirContents(this.m_rightBrowseDirInfo, this.GetExtensionPatterns());
            this.AddMetadata(this.m_guiData.RhsDirItems);
            this.m_guiData.AvailableRhsDrives = FileSystemFuncs.DiskMgr.GetAvailableDrives();

            // label items in right dir
            m_guiData.RhsDirItems.ForEach(this.DisplayNameCreator.MakeDisplayName);
        }

        /// <summary>
        /// Reads the metadata of each file item.
        /// </summary>
        /// <param name="dirItems">The dir items.</param>
        private void AddMetadata(IEnumerable<DirItem> dirItems)
        {
            // add metadata to directory item.
            foreach (DirItem item in dirItems.Where(item => !item.IsDirectoryType))
            {
                item.ItemMetaData = MdReader.GetMetadata(item.ItemFullPath);
            }
        }
        
        /// <summary>
        /// Input from external display handler e.g. a gui, a test suite...
        /// </summary>
        /// <param name="valEvArg">The value ev arg.</param>
        public virtual void InputFromDisplay(ValueEventArgs valEvArg)
        {
            // Any other argument type is only traced. No command runs and no browser update is
            // sent.
            FileCmdAssignerArgs args = valEvArg as FileCmdAssignerArgs;

            if (args == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InputFromDisplay: invalid argument.");
                return;
            }

            // A FileOpException's message is shown to the user as is. Any other exception gets a
            // generic message, with full detail going only to the trace.
            try
            {
                this.ProcessFileCommand(args);
            }
            catch (FileOpException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "FileOpException during file op {0}", e);
                this.ReportError(e.Message);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Exception during file op {0}", e);
                this.ReportError("Error during file command!");
            }
            finally
            {
                // A null command tells listeners the command has finished. It runs on failure too,
                // so the in-progress state always clears.
                this.OnCommandInProgress(null);
            }

            // update browser for commands
            this.UpdateBrowser();

            // generate a dir changed event for all items
            this.CallDirChanged(this.m_leftBrowseDirInfo.CurPos.FullName);

            if (m_sendBothLeftAndRight)
            {
                this.CallDirChanged(this.m_rightBrowseDirInfo.CurPos.FullName);
            }
        }

        /// <summary>
        /// Command in progress event changed.
        /// </summary>
        private void OnCommandInProgress(FileCommand? o)
        {
            // Listener exceptions are swallowed so a faulty subscriber cannot abort a command or
            // break the finally block that ends it.
            try
            {
                // call event!
                if (this.CommandInProgressChanged != null)
                {
                    this.CommandInProgressChanged(this, new CommandProgressEventArgs(o));
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Exception during OnCommandInProgress {0}", e);
            }
        }

        /// <summary>
        /// Carries out a file command.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ProcessFileCommand(FileCmdAssignerArgs args)
        {
            // send in progress event
            this.OnCommandInProgress(args.FileCmd);

            switch (args.FileCmd)
            {
                case FileCommand.Ascend:
                    // ascend directory - truncate current directory in direction given.
                    this.AscendOrChangeDir(args.PaneType, args.FirstArgument.First());
                    break;

                case FileCommand.ChangeDrive:
                    this.ChangeDisk(args.PaneType, this.GetRootDir(args.FirstArgument.First()));
                    break;

                // This always sets the left pane, whatever PaneType says. The limit is the root of
                // the given directory, mapped through GetRootDir, so the user can ascend up to it.
                // For example, a directory "X:\shows" with SecondArgument "a.proj" highlights
                // "X:\shows\a.proj" on the next refresh.
                case FileCommand.HighlightAndSetNav:
                    this.m_leftBrowseDirInfo = this.MakeLimitDirInfo(args.FirstArgument.First());
                    this.m_highlightedPath = args.SecondArgument != null ?
                        Path.Combine(args.FirstArgument.First(), args.SecondArgument) : null;
                    break;

                // JumpToUser targets the system top-level directory. The user data directory is
                // reached through JumpToUserData.
                case FileCommand.JumpToUser:
                    this.JumpToDir(args.PaneType, this.SystemTopLevelDir);
                    break;

                case FileCommand.JumpToUsersTemplates:
                    this.JumpToDir(args.PaneType, this.UserTemplatesTopLevelDir);
                    break;

                case FileCommand.JumpToUserData:
                    this.JumpToDir(args.PaneType, this.UserTopLevelDir);
                    break;

                case FileCommand.Delete:
                    // Delete, Move and Rename receive the banned paths so the active showfile
                    // cannot be altered. Copy leaves its sources in place and is not given them.
                    FileSystemFuncs.UserDeleteFiles(args.FirstArgument, this.BannedPathsInfo);
                    break;

                case FileCommand.Copy:
                    FileSystemFuncs.UserCopyFiles(
                        args.FirstArgument, 
                        args.SecondArgument,
                        this.GetExtensionFilterList());
                    break;

                case FileCommand.Move:
                    FileSystemFuncs.UserMoveFiles(
                        args.FirstArgument,
                        args.SecondArgument,
                        this.BannedPathsInfo,
                        this.GetExtensionFilterList());
                    break;

                case FileCommand.MakeNewDir:
                    // The new folder is highlighted on the next left-pane refresh.
                    this.m_highlightedPath = FileSystemFuncs.UserCreateNewFolder(args.FirstArgument.First()).FullName;
                    break;

                case FileCommand.Rename:
                    FileSystemFuncs.UserRenamePath(args.FirstArgument.First(), args.SecondArgument, this.BannedPathsInfo);
                    break;

                case FileCommand.ChangeAttributes:
                    FileSystemFuncs.UserSetAttributes(args.FirstArgument, args.Attributes);
                    break;

                // Unknown commands are only traced. The caller still refreshes the browser and
                // raises change events afterwards.
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Error, Unhandled FileCommand '{0}'", args.FileCmd);
                    break;
            }
        }
		
        /// <summary>
        /// Retrieves the root directory for a drive. Takes in a drive name and if it
        /// is not the user or system data drive then just returns the drive name.
        /// </summary>
        /// <param name="diskName">Name of the disk.</param>
        /// <returns></returns>
        protected virtual string GetRootDir(string diskName)
        {
            string rootFolder;

            // Only the first character is compared, so a drive letter alone, a drive name or any
            // full path on that drive all map to the same top-level directory. An empty diskName
            // throws IndexOutOfRangeException. The user data drive is tested first, so it wins if
            // both drive names share a first letter.
            if (diskName[0] == FileSystemFuncs.DiskMgr.UserDataDriveName[0]) 
            {
                rootFolder = this.UserTopLevelDir;
            }
            else if (diskName[0] == FileSystemFuncs.DiskMgr.SystemDataDriveName[0])
            {
                rootFolder = this.SystemTopLevelDir;
            }
            else
            {
                // it is external disk or ram disk - doesn't matter
                rootFolder = diskName;
            }

            return rootFolder;

        }

        /// <summary>
        /// Gets the root directory for the dir item. 
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Can be 
        ///     1) this.SystemTopLevelDir or 
        ///     2) this.UserTopLevelDir or
        ///     3) the item's root
        /// </returns>
        protected virtual string GetBrowseLimit(DirItem item)
        {
            // This is a plain prefix test and the system directory is tested first. A user
            // directory lying under the system directory therefore gets the system limit. A null
            // top-level directory makes StartsWith throw, which UpdateBrowser catches and reports.
            if (item.ItemFullPath.StartsWith(this.SystemTopLevelDir))
            {
                return this.SystemTopLevelDir;
            }

            if (item.ItemFullPath.StartsWith(this.UserTopLevelDir))
            {
                return this.UserTopLevelDir;
            }

            return item.ItemRoot;
        }

        /// <summary>
        /// Backs up the directory or changes to a new one.
        /// </summary>
        /// <param name="pane">The pane.</param>
		/// <param name="newDir">Empty string to ascend, otherwise we fastforward</param>
		private void AscendOrChangeDir(BrowserPaneType pane, string newDir)
        {
            LimitDirInfo curDi = this.GetBrowseDirInfo(pane);

			// Both null and empty mean ascend one level, bounded by the limit.
			curDi = string.IsNullOrEmpty(newDir)
				? FileSystemFuncs.AscendBrowseDir(curDi)
				: FileSystemFuncs.ChangeBrowseDir(curDi, newDir, false);

            this.SetBrowseDirInfo(pane, curDi);
        }

        /// <summary>
        /// Some activity requires switching to another directory - check it's good.
        /// </summary>
        /// <param name="pane">The pane.</param>
		/// <param name="newDir">new directory path</param>
		private void JumpToDir(BrowserPaneType pane, string newDir)
        {
            LimitDirInfo curDi = this.GetBrowseDirInfo(pane);
            // The new directory becomes both the current position and the limit, so the pane
            // cannot ascend above it. An invalid or missing directory leaves the pane unchanged.
            LimitDirInfo newDi = this.SetAndCheckNewLimitDirInfo(curDi, newDir, newDir);
            this.SetBrowseDirInfo(pane, newDi);
        }

        /// <summary>
        /// Sets the paneType browse dir to a given value.
        /// </summary>
        /// <param name="pane">The pane.</param>
        /// <param name="newDi">The new path.</param>
        private void SetBrowseDirInfo(BrowserPaneType pane, LimitDirInfo newDi)
        {
            // first arg is path to use
            if (pane == BrowserPaneType.LeftPane)
            {
                this.m_leftBrowseDirInfo = newDi;
            }
            else
            {
                this.m_rightBrowseDirInfo = newDi;
            }
        }

        /// <summary>
        /// Accquires the reference to either m_leftBrowseDirInfo or m_rightBrowseDirInfo.
        /// </summary>
        /// <param name="pane">Which pane?</param>
        /// <returns></returns>
        private LimitDirInfo GetBrowseDirInfo(BrowserPaneType pane) 
        {
            // Any pane type other than LeftPane is treated as the right pane.
            return pane == BrowserPaneType.LeftPane ? m_leftBrowseDirInfo : m_rightBrowseDirInfo;
        }

        /// <summary>
        /// Sets and checks new limit dir info.
        /// </summary>
        /// <param name="curDi">The current directory info.</param>
        /// <param name="newLimitPath">The new limit path.</param>
        /// <param name="curPath">The cur path.</param>
        /// <returns></returns>
        private LimitDirInfo SetAndCheckNewLimitDirInfo(LimitDirInfo curDi, string newLimitPath, string curPath)
        {
            if (string.IsNullOrWhiteSpace(curPath))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SetAndCheckNewLimitDirInfo: the new current path was not a valid string");
                return curDi;
            }

            if (string.IsNullOrWhiteSpace(newLimitPath))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SetAndCheckNewLimitDirInfo: the new limit path was not a valid string");
                return curDi;
            }

            try
            {
                // Construction failures, such as malformed paths, are caught below and also keep
                // the previous state.
                LimitDirInfo temp = new LimitDirInfo(curPath, newLimitPath);

                // check direction has not vanished from under us
                if (temp.CurPos.Exists && temp.Limit.Exists)
                {
                    return temp;
                }
                
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SetAndCheckNewLimitDirInfo: Non existent directory when checking: {0}", temp);
                return curDi;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetAndCheckNewLimitDirInfo: Cannot switch {0}", e);
                return curDi;
            }
        }

        /// <summary>
        /// Refreshes the browser when a disk is added.
        /// </summary>
        /// <param name="volName">Name of the vol.</param>
        private void OnDiskAdded(string volName)
        {
            // Monitor locks are re-entrant, so the nested lock taken inside UpdateBrowser on this
            // same thread does not deadlock.
            lock (this.m_lock)
            {
                this.UpdateBrowser();
            }
        }

        /// <summary>
        /// Moves away from a removed disk.
        /// </summary>
        /// <param name="path">The path.</param>
        private void OnDiskRemoved(string path)
        {
            lock (this.m_lock)
            {
                // The removed volume's path is matched as a substring of the pane's root name. An
                // affected pane moves to the user data drive, which GetRootDir maps to the user
                // top-level directory.
                if (this.m_leftBrowseDirInfo.CurPos.Root.Name.Contains(path))
                {
                    this.ChangeDisk(BrowserPaneType.LeftPane, FileSystemFuncs.DiskMgr.UserDataDriveName);
                }

                if (m_sendBothLeftAndRight && this.m_rightBrowseDirInfo.CurPos.Root.Name.Contains(path))
                {
                    this.ChangeDisk(BrowserPaneType.RightPane, FileSystemFuncs.DiskMgr.UserDataDriveName);
                }

                // send events to listeners
                this.UpdateBrowser();
            }
        }

        /// <summary>
        /// Changes and disk - used as an event callback (the drivePath may not exist inserted by these event callbacks).
        /// </summary>
        /// <param name="pane">The pane.</param>
        /// <param name="drivePath">The drive path.</param>
        protected void ChangeDisk(BrowserPaneType pane, string drivePath)
        {
            if (pane == BrowserPaneType.LeftPane)
            {
                // The current position and the limit are both the mapped root, so the pane cannot
                // ascend above it. Existence is not checked here; UpdateDirInfo falls back on the
                // next refresh.
                this.m_leftBrowseDirInfo = new LimitDirInfo(GetRootDir(drivePath), GetRootDir(drivePath));
            }
            else
            {
                this.m_rightBrowseDirInfo = new LimitDirInfo(GetRootDir(drivePath), GetRootDir(drivePath));
            }
        }

        /// <summary>
        /// Converts a directory path into an instance of LimitDirInfo.
        /// </summary>
        /// <param name="pathStayHere">The path to use.</param>
        private LimitDirInfo MakeLimitDirInfo(string pathStayHere)
        {
            DirectoryInfo dinfo = new DirectoryInfo(pathStayHere);
            // The limit comes from the path's root, but CurPos is the path itself, and neither is
            // checked for existence.
            return new LimitDirInfo(this.GetRootDir(dinfo.Root.Name), this.GetRootDir(dinfo.Root.Name)) { CurPos = dinfo };
        }

        /// <summary>
        /// Reports an error to the navigator GUI.
        /// </summary>
        /// <param name="errorString">The error string.</param>
        protected void ReportError(string errorString)
        {
            // The pending highlight is cleared so that a failed command does not highlight an item
            // on the next refresh.
            this.m_highlightedPath = null;
            this.DisplayHandler.ReportError(errorString);
        }

        /// <summary>
        /// Updates the current directory position if required.
        /// </summary>
        /// <param name="curDi">The current directory info.</param>
        protected void UpdateDirInfo(ref LimitDirInfo curDi)
        {
            // DirectoryInfo caches its Exists state, so Refresh is needed to notice directories
            // deleted since the last update.
            curDi.CurPos.Refresh();
            curDi.Limit.Refresh();

            // check direction has not vanished from under us
            if (!curDi.CurPos.Exists)
            {
                // A vanished current directory falls back to the limit. If the limit is gone too,
                // CurPos is left pointing at a missing directory. curDi is passed by ref so this
                // reassignment lands on the caller's field.
                curDi.CurPos = curDi.Limit;
            }
        }

        /// <summary>
        /// Calls the dir changed delegate with given path
        /// </summary>
        /// <param name="path">What path</param>
        protected void CallDirChanged(string path)
        {
            if (this.DirUpdated != null)
            {
                this.DirUpdated(this, path);
            }
        }

        /// <summary>
        /// Checks whether the item is the highlighted path.
        /// </summary>
        private bool IsHighlightedItem(DirItem item)
        {
            return item.ItemFullPath.Equals(this.m_highlightedPath);
        }
    }
}
