/*
 * Static file-system helpers behind a directory browser and user file operations: listing,
 * navigating within a limit directory, copying, moving, renaming, deleting, setting attributes and
 * reaching zip archives. Browsing works on a LimitDirInfo whose CurPos is moved by AscendBrowseDir
 * and ChangeBrowseDir, and GetDirContents turns the current position into sorted DirItem lists.
 * The User* methods first run validation helpers for source roots, free space, read-only flags and
 * a do-not-delete list, and only then copy, move or delete, so a failed check leaves the disk
 * untouched. A move is a copy followed by a delete of each source. Most failures are logged
 * through the shared trace source and rethrown as FileOpException with only the path's last
 * segment in the message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Security.AccessControl;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.FileSystem
{
    using PRIRORA.UtilsLib;
    using System.Globalization;

    public static class FileSystemFuncs
    {
        public delegate void FilePathsChangeHandler(IEnumerable<string> filePaths);
        /// <summary>
        /// Raised by UserCopyFiles with the caller's source list, only after all checks and copies
        /// have finished; it is not raised for moves, deletes, renames or when any step throws.
        /// </summary>
        public static event FilePathsChangeHandler UserCopyOperationEvent;

        /// <summary>
        /// Buffer size passed to both the read and the write FileStream in CopyFile.
        /// </summary>
        private const int fileBuffSize = 0x10000; // 64kB

        /// <summary>
        /// Shared by every method; because it starts at Information level, the Verbose entries that
        /// trace inputs are filtered out.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("FileSystemFuncs", SourceLevels.Information);
        /// <summary>
        /// Single DiskManager used for display paths, drive names and free-space checks; DiskMgr
        /// exposes this same instance to callers.
        /// </summary>
        private static readonly DiskManager diskMgr = new DiskManager();
        /// <summary>
        /// Single Archiver reused by all the zip wrappers at the end of the class.
        /// </summary>
        private static readonly Archiver zipArchiver = new Archiver();


        /// <summary>
        /// Lists subdirectories first and then files, each group ordered by ItemName, with names
        /// beginning with '.' left out. Any failure is logged and rethrown as FileOpException
        /// naming only the last segment of CurPos, including failures from the deferred filtering
        /// and sorting, which only run at ToList inside the try.
        /// </summary>
        public static List<DirItem> GetDirContents(LimitDirInfo limitDirInf, IEnumerable<string> searchFilters = null)
        {
            LimitDirInfo limitDirInfLocal = limitDirInf;
            try
            {
                IEnumerable<DirItem> directoryItems = GetDirectoryItems(limitDirInfLocal.CurPos);
                IEnumerable<DirItem> fileItems = GetFileItems(limitDirInfLocal.CurPos, searchFilters);
                List<DirItem> output = directoryItems.Concat(fileItems).ToList();
                // Replaces the per-item browse limit that MakeDirItemUIInfo set (the item's own
                // root) with the limit directory of the current browse session.
                output.ForEach(item => item.UpdateBrowseLimit(limitDirInfLocal.Limit.FullName));
                return output;
            }
            catch (Exception ex)
            {
                // CurPos may itself be the null that caused the failure, so the log falls back to
                // the text NULL.
                string curPos = limitDirInfLocal.CurPos == null ? "NULL" : limitDirInfLocal.CurPos.FullName;
                traceSource.TraceEvent(TraceEventType.Error, 0, "GetDirContents: dir '{0}' exception {1}", curPos, ex);
                throw new FileOpException($"Error when reading directory '{GetBaseName(curPos)}': {ex.Message}", ex);
            }
        }

        // called by external code
        public static DirItem GetDirItem(FileInfo fileInf)
        {
            DirItem di = new DirItem(fileInf);
            MakeDirItemUIInfo(di);
            return di;
        }

        // called by external code
        public static DirItem GetDirItem(DirectoryInfo dirInf)
        {
            DirItem di = new DirItem(dirInf);
            MakeDirItemUIInfo(di);
            return di;
        }

        /// <summary>
        /// Without filters every file is returned. Otherwise the results of each pattern are
        /// appended in turn, so a file matching two patterns appears twice; for example, filters
        /// '*.txt' and 'a*' both pick up a.txt. GetFiles runs immediately, while filtering, DirItem
        /// creation and sorting are deferred until the caller enumerates.
        /// </summary>
        private static IEnumerable<DirItem> GetFileItems(DirectoryInfo curPos, IEnumerable<string> searchFilters)
        {
            List<FileInfo> fileInfoList;
            if (searchFilters == null)
            {
                fileInfoList = curPos.GetFiles().ToList();
            }
            else
            {
                fileInfoList = new List<FileInfo>();
                foreach (var filter in searchFilters)
                {
                    fileInfoList.AddRange(curPos.GetFiles(filter));
                }
            }

            // remove hidden files (starting with '.') from the list.
            fileInfoList = fileInfoList.Where(fileInfo => !fileInfo.Name.StartsWith(".")).ToList();

            // GetDirItem resolves to the FileInfo overload here; DiskManager errors raised while
            // building items surface only when GetDirContents calls ToList.
            return fileInfoList.Select(GetDirItem).OrderBy(dInfo => dInfo.ItemName, NaturalSortComparer.Ascending);
        }

        /// <summary>
        /// GetDirectories runs immediately, while the hidden-name filter, DirItem creation and sort
        /// are deferred until the result is enumerated.
        /// </summary>
        private static IEnumerable<DirItem> GetDirectoryItems(DirectoryInfo curPos)
        {
            // we never return hidden directories (starting with '.')
            return curPos.GetDirectories().Where(dirInfo => !dirInfo.Name.StartsWith(".")).Select(GetDirItem).OrderBy(dInfo => dInfo.ItemName, NaturalSortComparer.Ascending);
        }

        /// <summary>
        /// Fills the user-facing path and drive name through the shared DiskManager and sets the
        /// item's browse limit to its own root; GetDirContents later overwrites that limit. Errors
        /// are logged and rethrown unchanged.
        /// </summary>
        private static void MakeDirItemUIInfo(DirItem dirItem)
        {
            try
            {
                dirItem.UIPath = diskMgr.GetUserPath(dirItem.ItemFullPath);
                dirItem.UIDriveName = diskMgr.GetDriveUserName(dirItem.ItemFullPath);
                dirItem.UpdateBrowseLimit(dirItem.ItemRoot);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "MakeDirItemUIInfo: exception {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Gives callers the same DiskManager instance used internally for UI paths and free-space
        /// checks.
        /// </summary>
        public static DiskManager DiskMgr
        {
            get { return diskMgr; }
        }

        /// <summary>
        /// Moves CurPos of the given object one level up and returns that same object. It stays
        /// unchanged when CurPos is already a filesystem root, when CurPos or Limit no longer
        /// exists, or when CurPos has exactly the same FullName text as Limit; that last case keeps
        /// browsing from climbing above the limit. Any exception is logged and null is returned
        /// instead of the object.
        /// </summary>
        public static LimitDirInfo AscendBrowseDir(LimitDirInfo limitDirInf)
        {
            try
            {
                if (limitDirInf.CurPos.Parent == null || !limitDirInf.CurPos.Exists || !limitDirInf.Limit.Exists)
                {
                    return limitDirInf;
                }
                if (limitDirInf.CurPos.FullName != limitDirInf.Limit.FullName)
                {
                    limitDirInf.CurPos = limitDirInf.CurPos.Parent;
                }
                return limitDirInf;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "AscendBrowseDir: dir '{0}' exception {1}", limitDirInf.CurPos == null ? "NULL" : limitDirInf.CurPos.FullName, ex);
                return null;
            }
        }

        /// <summary>
        /// Sets CurPos to newDirPath when that path is an existing directory. If the path is
        /// missing and createDir is true, the directory is created first. The object is returned
        /// unchanged when newDirPath is the Limit's parent or one of its ancestors, when it names
        /// an existing file, or when it is missing and createDir is false. The passed object is
        /// mutated and returned; failures are logged and rethrown as FileOpException.
        /// </summary>
        public static LimitDirInfo ChangeBrowseDir(LimitDirInfo curLimitDirInf, string newDirPath, bool createDir = false)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "ChangeBrowseDir called with new='{0}' current='{1}'", newDirPath, curLimitDirInf.CurPos == null ? "NULL" : curLimitDirInf.CurPos.FullName);
            try
            {
                // Example: with Limit 'D:\Data\Proj' the parent is 'D:\Data'. A newDirPath of
                // 'D:\Data' or 'D:\' matches and returns early, while 'D:\Data\Proj\Sub' does not.
                // If CheckPathIsRooted hits an exception it reports a match, so the request is
                // ignored.
                if (curLimitDirInf.Limit.Parent != null && CheckPathIsRooted(newDirPath, curLimitDirInf.Limit.Parent.FullName))
                {
                    return curLimitDirInf;
                }
                FileInfo fileInf = new FileInfo(newDirPath);
                DirectoryInfo dirInf = new DirectoryInfo(newDirPath);
                // Tested before the directory case, so a file path is never taken as a browse
                // position.
                if (fileInf.Exists)
                {
                    return curLimitDirInf;
                }
                if (!dirInf.Exists)
                {
                    if (createDir)
                    {
                        dirInf.Create();
                        curLimitDirInf.CurPos = dirInf;
                    }
                }
                else
                {
                    curLimitDirInf.CurPos = dirInf;
                }
            }
            catch (Exception ex)
            {
                string curPos = curLimitDirInf.CurPos == null ? "NULL" : curLimitDirInf.CurPos.FullName;
                traceSource.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDir: cur '{0}' new '{1}' exception {2}", curPos, newDirPath, ex);
                throw new FileOpException($"Error when changing directory: cur '{GetBaseName(curPos)}' new '{GetBaseName(newDirPath)}': {ex.Message}", ex);
            }
            return curLimitDirInf;
        }
        
        /// <summary>
        /// Builds a new LimitDirInfo for the drive named by the first character of driveName,
        /// limited to rootDir, and creates the limit directory if needed. Every failure is caught
        /// by this method's own handler, logged and turned into a null return. That includes the
        /// not-ready FileOpException thrown inside the try.
        /// </summary>
        public static LimitDirInfo ChangeBrowseDrive(string driveName, string rootDir)
        {
            try
            {
                if (!DiskIsReady(driveName))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDrive: Disk '{0}' is not available", driveName);
                    throw new FileOpException($"Disk '{driveName}' is not available");
                }
                // Only driveName[0] is used, so 'E:\anything' and 'E' both select drive E;
                // DriveInfo.Name then supplies the root text such as 'E:\'.
                LimitDirInfo limitDirInf = new LimitDirInfo(new DriveInfo(driveName[0].ToString(CultureInfo.InvariantCulture)).Name, rootDir);
                if (!limitDirInf.Limit.Exists)
                {
                    limitDirInf.Limit.Create();
                    // Refresh reloads the cached state so that Limit.Exists reports true to
                    // callers after Create.
                    limitDirInf.Limit.Refresh();
                }
                return limitDirInf;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDrive: driveName '{0}' rootDir '{1}' exception {2}", driveName, rootDir, ex);
                return null;
            }
        }

        /// <summary>
        /// checks whether the drive is ready as PathExists fails when the directory is not available
        /// </summary>
        /// <param name="diskName"></param>
        /// <returns></returns>
        public static bool DiskIsReady(string diskName)
        {
            // The first character is taken as the drive letter, so 'F:\x' checks drive F; an empty
            // string throws IndexOutOfRangeException here.
            return new DriveInfo(diskName[0].ToString(CultureInfo.InvariantCulture)).IsReady;
        }

        public static bool PathExists(string path)
        {
            // True for an existing directory or file; an invalid path counts as absent because
            // both helpers turn exceptions into false.
            return IsValidDir(path) || IsValidFile(path);
        }

        /// <summary>
        /// Reports whether path is an existing file; exceptions such as an invalid path are logged
        /// and give false.
        /// </summary>
        public static bool IsValidFile(string path)
        {
            try
            {
                return new FileInfo(path).Exists;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "IsValidFile: exception {0}", ex);
                return false;
            }
        }

        public static bool IsValidDir(string path)
        {
            try
            {
                return new DirectoryInfo(path).Exists;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "IsValidDir: exception {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Validates source and destination, then copies either a single file or a whole directory
        /// tree into destDir. Returns false when the extension filter skipped the file, or any file
        /// inside the tree. CopyToSecPath relies on that result to keep the source after a partial
        /// move.
        /// </summary>
        public static bool CopyFileOrDirectory(string sourcePath, string destDir, WriteMode mode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter = null)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyFileOrDirectory called with src '{0}' dest '{1}'", sourcePath, destDir);
            bool srcIsDir = Directory.Exists(sourcePath);
            bool srcIsFile = File.Exists(sourcePath);

            if (!srcIsDir && !srcIsFile)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Invalid source path for copy '{0}'", sourcePath);
                throw new FileOpException($"Invalid source path for copy '{GetBaseName(sourcePath)}'");
            }

            if (!Directory.Exists(destDir))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Invalid destination directory for copy '{0}'", destDir);
                throw new FileOpException($"Invalid directory for copy '{GetBaseName(destDir)}'");
            }

            // Both paths are normalised to end in exactly one separator, so the prefix test
            // follows whole segments: source 'C:\a' becomes 'C:\a\', which 'C:\ab\' does not start
            // with but 'C:\a\b\' does. For a file source the added separator keeps the test from
            // matching the file's own folder.
            string fullSrcDir = Path.GetFullPath(sourcePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullDestDir = Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (fullDestDir.StartsWith(fullSrcDir))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Cannot copy directory '{0}' to a subdir of itself '{1}'", sourcePath, destDir);
                throw new FileOpException($"Cannot copy a directory '{GetBaseName(sourcePath)}' to a subdir of itself '{GetBaseName(destDir)}'");
            }

            if (Path.GetFullPath(destDir).Equals(Path.GetFullPath(sourcePath)))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Cannot copy a directory/file '{0}' onto itself", sourcePath);
                throw new FileOpException($"Cannot copy a directory/file '{GetBaseName(sourcePath)}' onto itself");
            }

            // Directory copies always include every subdirectory level.
            return srcIsDir ? CopyDirectory(sourcePath, destDir, true, mode, extensionFilter) : CopyFile(sourcePath, destDir, mode, extensionFilter);
        }

        /// <summary>
        /// Copies one file into destDir under its own name through 64kB streams that share nothing,
        /// then copies its attributes. Returns false without copying when extensionFilter is set
        /// and the full path ends with none of its entries. For example, filter {'.txt'} skips
        /// 'a.log' and also 'a.TXT', because EndsWith is case-sensitive here. Every failure ends as
        /// FileOpException.
        /// </summary>
        private static bool CopyFile(string sourcePath, string destDir, WriteMode mode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter = null)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyFile called with src '{0}' dest '{1}'", sourcePath, destDir);

            if (extensionFilter != null && !extensionFilter.Any(sourcePath.EndsWith))
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyFile: not copying '{0}' as extension is filtered.", sourcePath);
                return false;
            }
            string destPath = Path.Combine(destDir, Path.GetFileName(sourcePath));

            if (destPath.Equals(sourcePath))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: source '{0}' equals dest", destPath);
                throw new FileOpException($"Cannot copy if source and destination are identical '{GetBaseName(destPath)}'");
            }

            // In NoOverWrite mode an existing destination aborts before any stream opens; other
            // modes continue and truncate the existing file.
            if (mode == WriteMode.NoOverWrite && File.Exists(destPath))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: destination '{0}' exists", destPath);
                throw new FileOpException($"Cannot copy as destination file '{GetBaseName(destPath)}' exists.");
            }

            try
            {
                FileInfo srcInfo = new FileInfo(sourcePath);
                FileInfo destInfo = new FileInfo(destPath);
                // Rechecked because the source or the directory may have disappeared since
                // CopyFileOrDirectory validated them; the else branch logs which of the two is
                // missing.
                if (srcInfo.Exists && Directory.Exists(destDir))
                {
                    // FileShare.None keeps other openers away from both files for the whole copy.
                    using (FileStream reader = new FileStream(sourcePath, FileMode.Open, FileSystemRights.Read, FileShare.None, fileBuffSize, FileOptions.None))  // fileOpen throws if file doesn't exist...
                    {
                        // CreateNew for a fresh target means a file appearing in between makes the
                        // open throw instead of being silently overwritten.
                        FileMode destOpenMode = File.Exists(destPath) ? FileMode.Create : FileMode.CreateNew;       // FileMode.Create is truncate and overwrite if file exists
                        using (FileStream writer = new FileStream(destPath, destOpenMode, FileSystemRights.Write, FileShare.None, fileBuffSize, FileOptions.None))
                        {
                            reader.CopyTo(writer);
                            // Flush(true) also pushes operating-system buffers to disk before the
                            // stream closes.
                            writer.Flush(true);
                        }
                    }
                    // Runs only after both streams are closed, because a copied read-only flag set
                    // earlier would block the write.
                    CopyAttributes(srcInfo, destInfo);
                }
                else
                {
                    if (!srcInfo.Exists)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: missing source '{0}'", srcInfo.FullName);
                    }
                    if (!Directory.Exists(destDir))
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: missing destination '{0}'", destDir);
                    }
                    // This FileOpException is caught just below and wrapped again, so the caller
                    // sees the outer message with this one as its inner exception.
                    throw new FileOpException($"Missing source '{GetBaseName(sourcePath)}' or destination '{GetBaseName(destDir)}' during copy");
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: path '{0}' -> '{1}' exception {2}", sourcePath, destDir, ex);
                throw new FileOpException($"Error when copying '{GetBaseName(sourcePath)}' -> '{GetBaseName(destDir)}': {ex.Message}", ex);
            }
            return true;
        }

        /// <summary>
        /// Creates destPath\&lt;source name&gt;, copies the source's files into it and then
        /// recursively each subdirectory. An existing target directory is deleted first in
        /// ForceOverwrite mode and is an error otherwise; a file with the target name is always an
        /// error. The result is true only if no file anywhere in the tree was skipped by the
        /// extension filter. An exception stops the copy part-way and leaves what was already
        /// copied.
        /// </summary>
        private static bool CopyDirectory(string srcDirPath, string destPath, bool copySubDirs, WriteMode mode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter = null)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyDirectory src '{0}' dest '{1}'", srcDirPath, destPath);

            DirectoryInfo srcDirInf = new DirectoryInfo(srcDirPath);
            DirectoryInfo destDirInf = new DirectoryInfo(destPath);

            if (!srcDirInf.Exists || !destDirInf.Exists)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Invalid path arguments when copying directory '{0}'", srcDirPath);
                throw new FileOpException($"Invalid path when copying directory '{srcDirPath}'");
            }

            // Copying a directory into its own parent would target the directory itself; for
            // example, 'C:\a\b' into 'C:\a' gives 'C:\a\b'.
            if (srcDirInf.Parent.FullName.Equals(destDirInf.FullName))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}' to itself", srcDirInf.Parent.FullName);
                throw new FileOpException($"Cannot copy a directory '{srcDirInf.Parent.Name}' onto itself");
            }

            // Create new dir
            DirectoryInfo newDestDirInf = new DirectoryInfo(System.IO.Path.Combine(destPath, srcDirInf.Name));
            FileInfo newDestFileInf = new FileInfo(System.IO.Path.Combine(destPath, srcDirInf.Name));
            // A file and a directory cannot share one name, so a file at the target path is
            // rejected before any delete or create happens.
            if (newDestFileInf.Exists)                          // if we have a floder path and a file path that match, this is a problem
            {
                throw new FileOpException($"Cannot copy a directory '{srcDirPath}' onto file '{newDestFileInf.Name}'");
            }

            if (newDestDirInf.Exists)
            {
                // Removing the whole existing target tree first keeps its old contents from mixing
                // with the new copy.
                if (mode == WriteMode.ForceOverwrite)       // delete existing folder and contents
                {
                    try
                    {
                        newDestDirInf.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}', exception '{1}'", newDestDirInf.FullName, ex);
                        throw new FileOpException($"Error when trying to replace dir '{newDestDirInf.Name}': {ex.Message}", ex);
                    }
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}', path already exists", newDestDirInf.FullName);
                    throw new FileOpException($"Copy error, destination dir '{newDestDirInf.Name}' exists.");
                }
            }
            try
            {
                // A failure here is wrapped as FileOpException and stops the copy before any file
                // is touched.
                newDestDirInf.Create();
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyDirectory: created dir '{0}'", newDestDirInf.FullName);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: exception during copy of '{0}': {1}", newDestDirInf.FullName, ex);
                throw new FileOpException($"Error when copying'{newDestDirInf.Name}': {ex.Message}", ex);
            }

            // Now Copy the File List
            bool ret = true;
            FileInfo[] files = srcDirInf.GetFiles();
            // Files are copied before subdirectories. Results are ANDed, so one skipped file makes
            // the whole call return false while copying carries on.
            foreach (var file in files)
            {
                ret &= CopyFile(file.FullName, newDestDirInf.FullName, mode, extensionFilter);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                DirectoryInfo[] dirs = srcDirInf.GetDirectories();
                foreach (var subdir in dirs)
                {
                    // Each subdirectory is nested under the newly created directory, so 'src\x\y'
                    // lands at 'dest\src\x\y'.
                    ret &= CopyDirectory(subdir.FullName, newDestDirInf.FullName, true, mode, extensionFilter);
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies each path in list order and discards the return values; the first exception stops
        /// the rest and leaves earlier paths copied.
        /// </summary>
        public static void CopyFiles(List<string> sourcePaths, string destDir,
            WriteMode copyMode = WriteMode.NoOverWrite,
            IEnumerable<string> extensionFilter = null)
        {
            sourcePaths.ForEach(path => CopyFileOrDirectory(path, destDir, copyMode, extensionFilter));
        }


        /// <summary>
        /// Renames a file in place by combining newPathName with the file's parent directory, so a
        /// plain name stays in the same folder. Read-only files are refused. A target that already
        /// exists as a file or directory is refused too, unless the two full paths differ only in
        /// letter case, which lets 'a.txt' become 'A.txt'. A missing source throws FileOpException.
        /// </summary>
        public static void RenameFile(string oldPathName, string newPathName)
        {
            // DirectoryInfo is used only to reach the parent of the path, which works the same way
            // for a file path.
            DirectoryInfo oldDir = new DirectoryInfo(oldPathName);
            string oldNewFullPath = Path.Combine(oldDir.Parent.FullName, newPathName);
            FileInfo fileInf = new FileInfo(oldPathName);

            if (fileInf.Exists)
            {
                if ((fileInf.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename read-only file '{0}'", oldPathName);
                    throw new FileOpException("Cannot rename read-only file.");
                }
                if (oldNewFullPath.ToLower().Equals(oldPathName.ToLower()) || !PathExists(oldNewFullPath))
                {
                    fileInf.MoveTo(oldNewFullPath);
                    return;
                }
                traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Supplied file name '{0}' already exists", oldNewFullPath);
                throw new FileOpException($"Supplied file name '{GetBaseName(oldNewFullPath)}' already exists.");
            }
            traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: source '{0}' does not exist", oldPathName);
            throw new FileOpException($"Rename: source '{GetBaseName(oldPathName)}' does not exist.");
        }

        /// <summary>
        /// Renames a directory within its parent folder. Read-only directories, directories
        /// directly under a drive root and names that already exist as a file or directory are
        /// refused. If oldPathName is not an existing directory the method returns without doing
        /// anything.
        /// </summary>
        public static void RenameDir(string oldPathName, string newPathName)
        {
            DirectoryInfo oldDir = new DirectoryInfo(oldPathName);
            string oldNewFullPath = Path.Combine(oldDir.Parent.FullName, newPathName);

            if (oldDir.Exists)
            {
                if ((oldDir.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename read-only dir '{0}'", oldPathName);
                    throw new FileOpException("Cannot rename read-only directory.");
                }
                // Example: 'C:\Proj' has parent 'C:\', which equals its root, so it is refused,
                // while 'C:\Proj\Sub' may be renamed.
                if (oldDir.Parent.FullName == oldDir.Root.FullName)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename the top level project directory");
                    throw new FileOpException("Cannot rename the top level project directory.");
                }
                if (PathExists(oldNewFullPath))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Supplied directory name '{0}' already exists", oldNewFullPath);
                    throw new FileOpException($"Supplied directory name '{GetBaseName(oldNewFullPath)}' already exists.");
                }
                oldDir.MoveTo(oldNewFullPath);
            }
        }

        /// <summary>
        /// Creates a randomly named directory under the user's temp folder and returns its full
        /// path, or null after logging if creation fails.
        /// </summary>
        public static string CreateTempDirectory()
        {
            try
            {
                DirectoryInfo tempInfo = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                return tempInfo.FullName;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Could not create temp dir with {0}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the attributes of an existing file, or failing that of an existing directory. A
        /// missing path or any other error is logged and reported as a FileOpException without the
        /// inner exception.
        /// </summary>
        static public FileAttributes GetAttributes(string path)
        {
            FileAttributes attr;
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                FileInfo fileInf = new FileInfo(path);
                if (fileInf.Exists)
                {
                    attr = fileInf.Attributes;
                }
                else if (dirInfo.Exists)
                {
                    attr = dirInfo.Attributes;
                }
                else
                {
                    throw new InvalidOperationException($"Invalid path '{GetBaseName(path)}'");
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "SetAttributes: path '{0}' Exception {1} ", path ?? "null", ex);
                throw new FileOpException("Error getting attributes for path");
            }
            return attr;
        }

        /// <summary>
        /// Deletes a directory tree depth-first, first resetting each file's and directory's
        /// attributes to Normal so that read-only entries don't block deletion. A missing directory
        /// is ignored. On any failure the remaining tree goes to a single recursive
        /// Directory.Delete, and that call's exception is rethrown. Nested calls run their own
        /// fallback before returning.
        /// </summary>
        public static void ForceDeleteDir(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                try
                {
                    string[] files = Directory.GetFiles(dirPath);
                    string[] dirs = Directory.GetDirectories(dirPath);

                    foreach (string file in files)
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }

                    foreach (string dir in dirs)
                    {
                        ForceDeleteDir(dir);
                    }

                    File.SetAttributes(dirPath, FileAttributes.Normal);
                    // A non-recursive delete is enough here because the files and subdirectories
                    // have already been removed above.
                    Directory.Delete(dirPath, false);
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "ForceDeleteDir: exception {0} when deleting '{1}'", ex, dirPath);
                    ForceDeleteDirSecondTry(dirPath); // trying again, sometimes it works 
                }
            }
        }

        /// <summary>
        /// Plain recursive delete without attribute changes; read-only entries still present make
        /// it throw, which is logged and rethrown.
        /// </summary>
        private static void ForceDeleteDirSecondTry(string dirPath)
        {
            try
            {
                Directory.Delete(dirPath, true);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ForceDeleteDirSecondTry: exception {0} with path '{1}'", ex, dirPath);
                throw;
            }
        }

        /// <summary>
        /// Throws when the combined file size of all sources exceeds the free space on the
        /// destination. The check runs when the sources sit on a different drive from destPath, or
        /// when dirsRequireDefaultOp is true; copies pass true and moves pass false. It needs a
        /// non-empty srcPaths, which CheckAreDirs ensures by running first.
        /// </summary>
        private static void CheckFiles(IEnumerable<string> srcPaths, string destPath, bool dirsRequireDefaultOp)
        {
            if (IsDifferentDrive(srcPaths, destPath) || dirsRequireDefaultOp)
            {
                long destFreeSpace = diskMgr.GetAvailableSpace(destPath);
                // Example: sources totalling 5,000,000 bytes against 4,000,000 bytes free throw;
                // only file lengths count toward the total.
                if (GetTotalSize(srcPaths) > destFreeSpace)
                {
                    throw new FileOpException("Cannot copy/move data: not enough free space on destination drive");
                }
            }
        }

        /// <summary>
        /// Requires at least one source path and a single shared path root, so 'C:\a' together with
        /// 'D:\b' is refused; destPath is not examined.
        /// </summary>
        private static void CheckAreDirs(IEnumerable<string> srcpaths, string destPath)
        {
            if (!srcpaths.Any())
            {
                throw new FileOpException("There are no source paths to copy/move");
            }
            if (srcpaths.Select(Path.GetPathRoot).Distinct().Count() > 1)
            {
                throw new FileOpException("Cannot copy/move data from more than one source drive");
            }
        }

        private static bool IsDifferentDrive(IEnumerable<string> srcPaths, string destPath)
        {
            // Only the first source's root is compared, ignoring case; that suffices because
            // CheckAreDirs has already required all sources to share one root.
            return !(String.Equals(Path.GetPathRoot(srcPaths.First()).ToUpper(),
                                   Path.GetPathRoot(destPath).ToUpper()));
        }

        /// <summary>
        /// Deletes the directory or the file at the normalised path, preferring the directory if
        /// both tests pass. With deleteNonEmptyDirs false a non-empty directory fails. Every error,
        /// including a missing path, comes out as FileOpException.
        /// </summary>
        private static void DeletePath(string path, bool deleteNonEmptyDirs=false)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "DeletePath called with path '{0}', deleteNonEmptyDirs={1}", path, deleteNonEmptyDirs);
            path = Path.GetFullPath(path);

            DirectoryInfo dirInfo = new DirectoryInfo(path);
            FileInfo fileInf = new FileInfo(path);

            if (!dirInfo.Exists && !fileInf.Exists)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "DeletePath: non-existent path '{0}'", GetBaseName(path));
                throw new FileOpException($"Invalid path '{GetBaseName(path)}' for delete.");
            }

            try
            {
                if (dirInfo.Exists)
                {
                    dirInfo.Delete(deleteNonEmptyDirs);
                }
                else
                {
                    fileInf.Delete();
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "DeletePath: delete of '{0}', exception {1}", path, ex);
                throw new FileOpException($"Error when deleting '{GetBaseName(path)}': {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Rejects read-only entries before a copy, move or delete. For a directory with
        /// throwErrorIfFilesHaveAttribs true, the whole tree is scanned, the directory itself
        /// included, and any read-only entry throws. With false, only the directory's own flag
        /// matters. A read-only file path always throws, and a path that doesn't exist passes
        /// silently.
        /// </summary>
        private static void CheckDirs(IEnumerable<string> fileList, bool throwErrorIfFilesHaveAttribs=false)
        {
            foreach (string searchPath in fileList)
            {
                DirectoryInfo dirInf = new DirectoryInfo(Path.GetFullPath(searchPath));
                FileInfo fileInf = new FileInfo(Path.GetFullPath(searchPath));

                if (dirInf.Exists)
                {
                    if (throwErrorIfFilesHaveAttribs)       // file deletion
                    {
                        if (GetFilesWithAttribs(searchPath).Any())
                        {
                            throw new FileOpException($"Directory '{dirInf.Name}' contains read-only files");
                        }
                    }
                    else
                    {
                        if (IsReadOnly(dirInf))
                        {
                            throw new FileOpException($"Directory '{dirInf.Name}' is read-only");
                        }
                    }
                }
                if (fileInf.Exists)
                {
                    if (IsReadOnly(fileInf))
                    {
                        throw new FileOpException($"Directory '{fileInf.Name}' is read-only.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first tuple whose Item1 path equals one of the given paths or lies beneath
        /// it, testing paths in list order. Returns null when nothing matches or the list is null;
        /// callers use Item2 only for error text.
        /// </summary>
        private static Tuple<string, string> CheckDeleteList(List<string> paths, IEnumerable<Tuple<string, string>> doNotDeleteList)
        {
            Tuple<string, string> matchingTrackedItem = null;

            if (doNotDeleteList != null)
            {
                List<Tuple<string, string>> trackList = doNotDeleteList.ToList();
                foreach (string path in paths)
                {
                    // Example: deleting 'C:\Proj' matches a tracked 'C:\Proj\data.db', so a folder
                    // can't be removed while it holds a tracked item. An error inside
                    // CheckPathIsRooted also counts as a match.
                    matchingTrackedItem = trackList.FirstOrDefault((p) => CheckPathIsRooted(path, p.Item1));
                    if (matchingTrackedItem != null)
                    {
                        break;
                    }
                }
            }
            return matchingTrackedItem;
        }

        // this should treat all check fails as fatal error
        private static void CheckDeleteItem(List<string> paths, IEnumerable<Tuple<string, string>> doNotDeleteList)
        {
            // Turns any match into a FileOpException showing only the file-name part of the
            // tracked item's Item2.
            var matchingTrackedItem = CheckDeleteList(paths, doNotDeleteList);
            if (matchingTrackedItem != null)
            {
                throw new FileOpException($"Cannot modify this file path ({Path.GetFileName(matchingTrackedItem.Item2)})");
            }
        }

        /// <summary>
        /// Returns the text after the last backslash to keep error messages short. 'C:\a\b.txt'
        /// gives 'b.txt', a path ending in a backslash gives an empty string, and a path without
        /// backslashes comes back as is. Forward slashes are not treated as separators; a null path
        /// is logged and gives '?'.
        /// </summary>
        private static string GetBaseName(string path)
        {
            try
            {
                int idx = path.LastIndexOf("\\", StringComparison.Ordinal);
                var temp = idx >= 0 ? path.Substring(idx) : path;
                return temp.Replace("\\", "");
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "GetBaseName: exception {0}", ex);
                return "?";
            }
        }

        private static bool IsReadOnly(FileSystemInfo fileSysInf)
        {
            return (fileSysInf.Attributes & FileAttributes.ReadOnly) != 0;
        }

        /// <summary>
        /// Returns every read-only entry in the tree at path, including the root entry itself.
        /// </summary>
        private static IEnumerable<FileSystemInfo> GetFilesWithAttribs(string path)
        {
            return GetPathsFromRoot(path).Where(IsReadOnly);
        }

        private static long GetTotalSize(IEnumerable<string> paths)
        {
            return paths.Sum(path => GetPathSize(path));
        }

        /// <summary>
        /// Sums the lengths of all files in the tree at path; directories add nothing and a single
        /// file yields its own length. Entries lost to enumeration errors are left out of the
        /// total.
        /// </summary>
        private static long GetPathSize(string path)
        {
            return GetPathsFromRoot(path).
                Select(i => i as FileInfo).
                Where(i => i != null).
                Sum(i => i.Length);
        }

        /// <summary>
        /// Flattens the tree at path into a pre-order list: the directory itself, then each child
        /// followed by that child's descendants. A file path yields just that file and a missing
        /// path an empty list. Exceptions are logged and the entries gathered so far are returned,
        /// so callers get a partial tree instead of an error.
        /// </summary>
        private static IEnumerable<FileSystemInfo> GetPathsFromRoot(string path)
        {
            List<FileSystemInfo> pathInfoList = new List<FileSystemInfo>();
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                FileInfo fileInfo = new FileInfo(path);
                if (dirInfo.Exists)
                {
                    pathInfoList.Add(dirInfo);
                    foreach (var item in dirInfo.EnumerateFileSystemInfos())
                    {
                        pathInfoList = pathInfoList.Concat(GetPathsFromRoot(item.FullName)).ToList();
                    }
                }
                if (fileInfo.Exists)
                {
                    pathInfoList.Add(fileInfo);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "RecursiveGetFileInfoList: exception {0}", ex);
            }
            return pathInfoList;
        }

        /// <summary>
        /// Moves by copying and then deleting, one source at a time. A source is deleted
        /// recursively only when its copy returned true, so any source with filtered-out files
        /// stays in place. An exception stops the loop, leaving earlier sources moved and later
        /// ones untouched.
        /// </summary>
        private static void CopyToSecPath(List<string> srcPaths, string destDir, WriteMode copyMode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter = null)
        {
            foreach (string srcPath in srcPaths)
            {
                if (CopyFileOrDirectory(srcPath, destDir, copyMode, extensionFilter))
                {
                    DeletePath(srcPath, true);
                }
            }
        }

        private static void CopyAttributes(FileSystemInfo srcFSInfo, FileSystemInfo destFSInfo)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyAttributes: src= '{0}' dest= '{1}'", srcFSInfo, destFSInfo);
            // Refresh drops the cached state: the destination object was created before its file
            // existed, and the source may have changed since it was read, so the attributes could
            // otherwise be stale.
            srcFSInfo.Refresh();
            destFSInfo.Refresh();

            FileAttributes attr = srcFSInfo.Attributes;
            destFSInfo.Attributes = attr;
        }

        /// <summary>
        /// True when searchPath equals nodePath or lies inside it once both are turned into full
        /// paths. For example, nodePath 'C:\a' matches searchPath 'C:\a\b.txt' but not 'C:\ab',
        /// because a separator is appended before the prefix test. The comparison is
        /// case-sensitive. On an exception the path counts as inside, so callers refuse the
        /// operation.
        /// </summary>
        private static bool CheckPathIsRooted(string nodePath, string searchPath)
        {
            try
            {
                // we are looking for exact path match to allow rename of same directory other attributes
                bool matches = Path.GetFullPath(searchPath).Equals(Path.GetFullPath(nodePath));
                // or look for rooted node path -- any files existing in node are rooted to it 
                bool fileInNodeWildCardMatch = Path.GetFullPath(searchPath).StartsWith(Path.GetFullPath(nodePath + Path.DirectorySeparatorChar));
                return matches || fileInNodeWildCardMatch;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "CheckPathIsRooted: exception {0}", ex);
                return true;    // on err, treat as item in path
            }
        }

        /// <summary>
        /// Creates the folder, including any missing parents, and returns its DirectoryInfo. An
        /// already existing folder throws inside the try, so like every other failure it reaches
        /// the caller wrapped in a second FileOpException with the first as inner exception.
        /// </summary>
        public static DirectoryInfo UserCreateNewFolder(string folderPath)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "UserCreateNewFolder: trying to create new folder '{0}'", folderPath);
            try
            {
                DirectoryInfo newFolder = new DirectoryInfo(folderPath);
                if (newFolder.Exists)
                {
                    throw new FileOpException("Cannot create folder '" + GetBaseName(folderPath) + "' as it already exists");
                }
                newFolder.Create();
                return newFolder;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "UserCreateNewFolder: path '{0}' exception {1}", folderPath, ex);
                throw new FileOpException($"Cannot create folder '{GetBaseName(folderPath)}': {ex.Message}", ex);
            }
        }

        /// <summary>
        /// copies all paths to the new dir; overwrites if it exists
        /// src can be either a file or a directory (with mix of files and directories)
        /// </summary>
        /// <param name="sourcePaths"></param>
        /// <param name="destDir"></param>
        public static void UserCopyFiles(List<string> sourcePaths, string destDir, IEnumerable<string> extensionFilter = null)
        {
            // Checks run in this order before anything is written: a single source root, enough
            // free space (always checked for copies), and a destination that is not read-only. The
            // copy then uses NoOverWrite, so an existing target file or folder aborts with
            // FileOpException. The event is raised only after every path has been copied.
            sourcePaths.ForEach(path => traceSource.TraceEvent(TraceEventType.Information, 0, "UserCopyFiles: copy path '{0}' to '{1}'", path, destDir));
            CheckAreDirs(sourcePaths, destDir);
            CheckFiles(sourcePaths, destDir, true);
            CheckDirs(new List<string>() { destDir }, false);
            CopyFiles(sourcePaths, destDir, WriteMode.NoOverWrite, extensionFilter);
            UserCopyOperationEvent?.Invoke(sourcePaths);
        }

        /// <summary>
        /// Validates everything before anything moves: a single source root, free space when
        /// crossing drives, no read-only entries in any source tree (they are about to be deleted),
        /// a writable destination and no source holding a tracked item. Each source is then copied
        /// and deleted. FileOpException passes through unchanged, while any other exception is
        /// logged and wrapped.
        /// </summary>
        public static void UserMoveFiles(List<string> sourcePaths, string destDir, IEnumerable<Tuple<string, string>> doNotDeleteList, IEnumerable<string> extensionFilter)
        {
            sourcePaths.ForEach(p => traceSource.TraceEvent(TraceEventType.Information, 0, "UserMoveFiles: move file '{0}' to '{1}'", p, destDir));
            CheckAreDirs(sourcePaths, destDir);
            CheckFiles(sourcePaths, destDir, false);
            CheckDirs(sourcePaths, true);
            CheckDirs(new List<string>() { destDir }, false);
            CheckDeleteItem(sourcePaths, doNotDeleteList);
            try
            {
                CopyToSecPath(sourcePaths, destDir, WriteMode.NoOverWrite, extensionFilter);
            }
            catch (FileOpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "MoveFiles: dest '{0}' exception {1}", destDir, ex);
                throw new FileOpException($"Error during move to '{GetBaseName(destDir)}' {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Refuses the whole batch if any tree holds a read-only entry or contains a tracked item,
        /// then deletes each path recursively in order; a failure part-way leaves the earlier paths
        /// already deleted.
        /// </summary>
        public static void UserDeleteFiles(List<string> paths, IEnumerable<Tuple<string, string>> doNotDeleteList)
        {
            paths.ForEach(path => traceSource.TraceEvent(TraceEventType.Information, 0, "UserDeleteFiles: delete path '{0}'", path));
            CheckDirs(paths, true);
            CheckDeleteItem(paths, doNotDeleteList);
            foreach (string path in paths)
            {
                // Folders are deleted together with their contents.
                DeletePath(path, true);
            }
        }

        /// <summary>
        /// Refuses to rename a path that is, or contains, a tracked item, using the same test as
        /// deletion. It then calls RenameDir for an existing directory and RenameFile otherwise;
        /// RenameFile throws when no such file exists either.
        /// </summary>
        public static void UserRenamePath(string path, string newName, IEnumerable<Tuple<string, string>> doNotRenameList)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "UserRenamePath: called with path '{0}', new name '{1}'", path, newName);
            var targetPaths = new List<string>() { path };
            Tuple<string, string> matchingTrackedItem = CheckDeleteList(targetPaths, doNotRenameList);
            if (matchingTrackedItem != null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename: '{0}' is part of '{1}'", GetBaseName(path), matchingTrackedItem.Item2);
                throw new FileOpException($"Cannot rename: '{GetBaseName(path)}' is part of {matchingTrackedItem.Item2}.");
            }
            if (Directory.Exists(path))
            {
                RenameDir(path, newName);
                return;
            }
            RenameFile(path, newName);
        }

        /// <summary>
        /// Applies the attributes path by path; the first failing path throws and the later ones
        /// keep their old attributes.
        /// </summary>
        public static void UserSetAttributes(List<string> pathList, FileAttributes newAttributes)
        {
            pathList.ForEach(path => UserSetAttributes(path, newAttributes));
        }

        /// <summary>
        /// The new attributes replace the old ones wholesale, so passing ReadOnly alone also clears
        /// Hidden. Files are checked before directories, and errors become FileOpException without
        /// the inner exception.
        /// </summary>
        public static void UserSetAttributes(string path, FileAttributes newAttributes)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "UserSetAttributes: called with path='{0}', attributes='{1}'", path, newAttributes);
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                FileInfo fileInf = new FileInfo(path);

                if (fileInf.Exists)
                {
                    fileInf.Attributes = newAttributes;
                }
                else if (dirInfo.Exists)
                {
                    dirInfo.Attributes = newAttributes;
                }
                else
                {
                    throw new InvalidOperationException($"Invalid path '{GetBaseName(path)}'");
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "SetAttributes: path '{0}' Exception {1} ", path ?? "null", ex);
                throw new FileOpException("Error setting attributes on path");
            }
        }


        /// <summary>
        /// These zip methods forward to the single shared Archiver; exceptions from it are neither
        /// caught nor wrapped here.
        /// </summary>
        public static void Zip(string zipFilePath, string dirPath, string comment = "")
        {
            zipArchiver.Zip(zipFilePath, dirPath, comment);
        }

        public static void UnZip(string zipFilePath, string unpackDestPath)
        {
            zipArchiver.UnZip(zipFilePath, unpackDestPath);
        }

        public static string GetComment(string zipFilePath)
        {
            return zipArchiver.GetComment(zipFilePath);
        }

        public static void SetComment(string zipFilePath, string comment)
        {
            zipArchiver.SetComment(zipFilePath, comment);
        }

        /// <summary>
        /// similar to ReadZipEntry but does not load data into memory
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="fileEntryPath"></param>
        /// <param name="s">must be a valid stream (opened)</param>
        /// <returns></returns>
        public static void ReadZipEntryToStream(string zipFilePath, string fileEntryPath, Stream s)
        {
            zipArchiver.ReadZipEntryToStream(zipFilePath, fileEntryPath, s);
        }

        public static IEnumerable<ZipEntryStreamData> TryGetZipEntryStreamDatas(string zipFilePath, IEnumerable<string> zipEntryPaths)
        {
            return zipArchiver.TryGetZipEntryStreamDatas(zipFilePath, zipEntryPaths);
        }

        public static bool ZipEntryExists(string zipFilePath, string fileEntryPath)
        {
            return zipArchiver.ZipEntryExists(zipFilePath, fileEntryPath);
        }

        /// <summary>
        /// similar to WriteZipEntry but avoids memory copy; this is now the API interface for saving zips
        /// will write directly to disk via the zip archive stream
        /// </summary>
        /// <param name="zipFilePath"></param>
        public static void WriteZipEntryViaStream(string zipFilePath, string zipFileEntry, Stream s)
        {
            zipArchiver.WriteZipEntryViaStream(zipFilePath, zipFileEntry, s);
        }

        public static void DiagPrintZipEntries(string zipFilePath)
        {
            zipArchiver.DiagPrintZipEntries(zipFilePath);
        }
    }
}
