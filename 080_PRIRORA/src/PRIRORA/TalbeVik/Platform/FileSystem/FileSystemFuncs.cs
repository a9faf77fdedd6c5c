using PRIRORA.Severity;

using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.FileSystem;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public static class FileSystemFuncs
    {
        // tracesource so that messages go into the applicationspecific diagnostics log window
        private static readonly SeverityTraceSource trTraceSource = new SeverityTraceSource("FileSystemFuncs", SourceLevels.Information);

        private static readonly DiskManager diskMgr = new DiskManager();

        private static readonly Archiver archiver = new Archiver();

        private const int blockSize = 65536;

        public delegate void FilePathsChangeHandler(IEnumerable<string> filePaths);
        public static event FilePathsChangeHandler UserCopyOperationEvent;

        /// <summary>
        /// Provides the directory contents for a folder, with filters applied.
        /// Note that contents of files entries are only populated as needed.
        /// </summary>
        /// <param name="limitDirInf">A directoryinfo for the directory being browsed - may not go above its limit</param>
        /// <param name="searchFilters">The search filter(s) eg "*.cs"</param>
        public static List<DirItem> GetDirContents(LimitDirInfo limitDirInf, IEnumerable<string> searchFilters = null)
        {
            try
            {
                var dirItems = GetDirectoryItems(limitDirInf.CurPos);

                var fileItems = GetFileItems(limitDirInf.CurPos, searchFilters);
                var allItems = dirItems.Concat(fileItems).ToList();
                // Every item's browse limit is reset to the browsing root, overriding the per-item
                // value set in MakeDirItemUIInfo.
                allItems.ForEach( (w) => w.UpdateBrowseLimit(limitDirInf.Limit.FullName) );

                return allItems;
            }
            catch ( Exception ex )
            {
                string       path = (limitDirInf.CurPos == null) ? "NULL" : limitDirInf.CurPos.FullName;
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "GetDirContents: dir '{0}' exception {1}", path, ex);
                throw new FileOpException($"Error when reading directory '{GetBaseName(path)}': {ex.Message}", ex);
            }
        }


        public static DirItem GetDirItem(FileInfo fileInf)
        {
            // get file object, add its UI info
            DirItem fileLine = new DirItem(fileInf);
            MakeDirItemUIInfo(fileLine);
            return fileLine;
        }


        public static DirItem GetDirItem(DirectoryInfo dirInf)
        {
            DirItem dirLine = new DirItem(dirInf);
            MakeDirItemUIInfo(dirLine);
            return dirLine;
        }


        private static IEnumerable<DirItem> GetFileItems(DirectoryInfo dirInfo, IEnumerable<string> searchFilters)
        {
            List<FileInfo> fileInfos;
            if ( searchFilters == null )
                fileInfos = dirInfo.GetFiles().ToList();
            else
            {
                fileInfos = new List<FileInfo>();
                // Overlapping filters can add the same file more than once, and duplicates are not
                // removed.
                foreach ( string searchFilter in searchFilters )
                    fileInfos.AddRange(dirInfo.GetFiles(searchFilter));
            }
            // Names starting with "." are hidden from the listing. This applies to both files and
            // directories.
            fileInfos = fileInfos.Where( w => w.Name.StartsWith(".") == false).ToList();

            return fileInfos.Select(GetDirItem).OrderBy( (d) => d.ItemName, NaturalSortComparer.Ascending);
        }



        private static IEnumerable<DirItem> GetDirectoryItems(DirectoryInfo dirInfo)
        {
            return dirInfo.GetDirectories().Where( ( w ) => w.Name.StartsWith("."   ) == false ).Select( GetDirItem ).OrderBy( ( d ) => d.ItemName , NaturalSortComparer.Ascending );
        }


        private static void MakeDirItemUIInfo(DirItem dirItem)
        {
            try
            {
                dirItem.UIPath        = diskMgr.GetUserPath      (dirItem.ItemFullPath);
                dirItem.UIDriveName = diskMgr.GetDriveUserName(dirItem.ItemFullPath);
                dirItem.UpdateBrowseLimit(dirItem.ItemRoot);
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "MakeDirItemUIInfo: exception {0}", ex);
                throw;
            }
        }


        /// <summary>
        /// Provides access to the DiskMgr owned by FileSystemFuncs
        /// </summary>
        public static DiskManager DiskMgr { get { return diskMgr; } }


        /// <summary>
        /// Ascends the directory tree to the parent of the currently browsed directory, but only if the current directory
        /// does not equal the limit directory (root). We also check that the current & limit directories exist.
        /// </summary>
        /// <param name="limitDirInf">The directoryinfo bundle for the current directory and its limit/root</param>
        public static LimitDirInfo AscendBrowseDir(LimitDirInfo limitDirInf)
        {
            try
            {
                // At a drive root Parent is null, so the position is returned unchanged.
                if (limitDirInf.CurPos.Parent == null)
                    return limitDirInf;

                if (limitDirInf.CurPos.Exists == false || limitDirInf.Limit.Exists == false)
                    return limitDirInf;

                // The comparison is on the exact FullName string, so a limit written with a
                // different case or a trailing separator is not treated as equal and the position
                // could move above it.
                if (limitDirInf.CurPos.FullName != limitDirInf.Limit.FullName)
                    limitDirInf.CurPos = limitDirInf.CurPos.Parent;

                return limitDirInf;
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "AscendBrowseDir: dir '{0}' exception {1}",
                    (limitDirInf.CurPos == null) ? "NULL" : limitDirInf.CurPos.FullName, ex);
                // Returns null on failure rather than throwing, so callers must handle a null
                // result.
                return null;
            }
        }



        /// <summary>
        /// Changes the root directory to the supplied path only if:
        ///     newDirPath is not null 
        ///     and the new path exists
        ///     and the new path is not an ancestor of the original root.
        ///     
        /// Note that we don't check if the new path was initially a title directory.
        /// </summary>
        /// <param name="curLimitDirInf">The directory info for the current root of tree browsing</param>
        /// <param name="newDirPath">The new path for the title directory</param>
        /// <returns>The directory info bundle, with the current position changed if that succeeded</returns>
        public static LimitDirInfo ChangeBrowseDir(LimitDirInfo curLimitDirInf, string newDirPath, bool createDir = false)
        {
            trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "ChangeBrowseDir called with new='{0}' current='{1}'",
                newDirPath, (curLimitDirInf.CurPos==null) ? "NULL" : curLimitDirInf.CurPos.FullName);

            try
            {
                // Rejects a new path that is the limit's parent or any ancestor of it, so browsing
                // cannot climb above the root's parent. Paths that lie inside the limit's parent
                // but outside the limit itself still pass this check.
                if ( curLimitDirInf.Limit.Parent != null && CheckPathIsRooted(newDirPath, curLimitDirInf.Limit.Parent.FullName) )
                    return curLimitDirInf;

                // checking for a filename equal to the new path
                FileInfo newFileInfo = new FileInfo(newDirPath);
                DirectoryInfo newDirInfo = new DirectoryInfo(newDirPath);
                // An existing file with this path blocks the change without any error.
                if ( newFileInfo.Exists )
                    return curLimitDirInf;

                if ( newDirInfo.Exists == false )
                {
                    // conditionally create the directory and try again
                    if ( createDir )
                    {
                        newDirInfo.Create();
                        curLimitDirInf.CurPos = newDirInfo;
                    }
                }
                else
                    curLimitDirInf.CurPos = newDirInfo;

                return curLimitDirInf;
            }
            catch (Exception ex)
            {
                string curDirName = (curLimitDirInf.CurPos == null) ? "NULL" : curLimitDirInf.CurPos.FullName;
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDir: cur '{0}' new '{1}' exception {2}", curDirName, newDirPath, ex);
                throw new FileOpException($"Error when changing directory: cur '{GetBaseName(curDirName)}' new '{GetBaseName(newDirPath)}': {ex.Message}", ex);
            }
        }


        /// <summary>
        /// Changes the current browsing drive to the one specified. Created an access limit directoryinfo at the root of the drive.
        /// Caller is responsible for disposing displayed directory contents and setting up new display.
        /// </summary>
        /// <param name="driveName">The name of the drive</param>
        public static LimitDirInfo ChangeBrowseDrive(string driveName, string rootDir)
        {
            try
            {
                if (DiskIsReady(driveName))
                {
                    // Only the first character of driveName is used, for example "D:\foo" becomes
                    // drive "D". rootDir is passed on to LimitDirInfo together with the drive
                    // root.
                    LimitDirInfo newLimitDirInf = new LimitDirInfo(new DriveInfo(driveName[0].ToString(CultureInfo.InvariantCulture)).Name, rootDir);
                    if ( !newLimitDirInf.Limit.Exists )
                    {
                        newLimitDirInf.Limit.Create();
                        newLimitDirInf.Limit.Refresh();
                    }
                    return newLimitDirInf;
                }
                else
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDrive: Disk '{0}' is not available", driveName);
                    throw new FileOpException($"Disk '{driveName}' is not available");
                }
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDrive: driveName '{0}' rootDir '{1}' exception {2}", driveName, rootDir, ex);
            }
            // On any failure, including a drive that is not ready, the exception is swallowed and
            // null is returned.
            return null;
        }


        /// <summary>
        /// Check if the supplied disk is ready for reading.
        /// </summary>
        /// <param name="diskName">The name of the disk drive</param>
        public static bool DiskIsReady(string diskName)
        {
            // Throws on a null or empty name, since the first character is read.
            return new DriveInfo(diskName[0].ToString(CultureInfo.InvariantCulture)).IsReady;
        }


        /// <summary>
        /// Determine whether a file or directory exists for the specified path.
        /// </summary>
        /// <param name="path">The path to interrogate</param>
        public static bool PathExists(string path)
        {
            return IsValidDir(path) || IsValidFile(path);
        }


        /// <summary>
        /// Checks that a file exists at the supplied file path.
        /// </summary>
        /// <param name="path">The filesystem path to check</param>
        public static bool IsValidFile(string path)
        {
            try
            {
                return new FileInfo(path).Exists;
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "IsValidFile: exception {0}", ex);
                return false;
            }
        }


        /// <summary>
        /// Checks that a directory exists at the supplied directory path.
        /// </summary>
        /// <param name="path">The filesystem path to check</param>
        public static bool IsValidDir(string path)
        {
            try
            {
                return new DirectoryInfo(path).Exists;
            }
            catch (Exception ex)
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "IsValidDir: exception {0}", ex);
                return false;
            }
        }


        /// <summary>
        /// Copies the supplied file/directory to the new path.
        /// Supported copying of:
        /// files        -> files
        /// files        -> directories
        /// directories   -> directories
        /// </summary>
        /// <param name="sourcePath">FullPath to source data</param>
        /// <param name="destDir">Destination path - must be path only (no filename) and must exist</param>
        /// <param name="mode">Indicates whether we can overwrite an existing directory/filename, defaults to no overwrite</param>
        /// <param name="extensionFilter">File extensions allowed to be copied</param>
        public static bool CopyFileOrDirectory(string sourcePath, string destDir, WriteMode mode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter = null)
        {
            trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyFileOrDirectory called with src '{0}' dest '{1}'", sourcePath, destDir);

            bool isDir = Directory.Exists(sourcePath);
            bool isFile = File.Exists(sourcePath);

            // paths are well formed?
            if ( !isDir && !isFile )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Invalid source path for copy '{0}'", sourcePath);
                throw new FileOpException($"Invalid source path for copy '{GetBaseName(sourcePath)}'");
            }

            var directoryExists = Directory.Exists(destDir);
            if ( directoryExists == false )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Invalid destination directory for copy '{0}'", destDir);
                throw new FileOpException($"Invalid directory for copy '{GetBaseName(destDir)}'");
            }

            // The source path gets a trailing separator before the prefix test, so a sibling such
            // as "C:\data2" is not mistaken for a subfolder of "C:\data". This check runs for
            // files too, but a file path never prefixes an existing directory.
            if ( Path.GetFullPath(destDir).StartsWith(Path.GetFullPath(sourcePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Cannot copy directory '{0}' to a subdir of itself '{1}'", sourcePath, destDir);
                throw new FileOpException($"Cannot copy a directory '{GetBaseName(sourcePath)}' to a subdir of itself '{GetBaseName(destDir)}'");
            }

            if ( Path.GetFullPath(destDir).Equals(Path.GetFullPath(sourcePath)) )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Cannot copy a directory/file '{0}' onto itself", sourcePath);
                throw new FileOpException($"Cannot copy a directory/file '{GetBaseName(sourcePath)}' onto itself");
            }

            if ( isDir )
                return CopyDirectory(sourcePath, destDir, true, mode, extensionFilter);

            return CopyFile(sourcePath, destDir, mode, extensionFilter);
        }


        /// <summary>
        /// Copies a file to a destination directory.
        /// </summary>
        /// <param name="sourcePath">The full filename of the path to copy</param>
        /// <param name="destinationDir">The destination directory to copy to</param>
        private static bool CopyFile(string sourcePath, string destinationDir, WriteMode copyMode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter=null)
        {
            bool copied = false;

            trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyFile called with src '{0}' dest '{1}'", sourcePath, destinationDir);

            // filter for list of allowable file extensions
            if (extensionFilter != null)
            {
                // The match is a plain suffix test, so a filter entry like "cs" also matches
                // "docs". Filter entries need their leading dot to mean an extension.
                if (extensionFilter.Any( (string q) => sourcePath.EndsWith(q) ) == false)
                {
                    trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyFile: not copying '{0}' as extension is filtered.", sourcePath);
                    return false;
                }
            }

            // compose the destination filename and check it is not the same as source filename
            string destinationFilename = Path.Combine(destinationDir, Path.GetFileName(sourcePath));
            // object.Equals here is an exact, case-sensitive string comparison, so it only catches
            // exact self-copies.
            if ( object.Equals(destinationFilename, sourcePath) )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: source '{0}' equals dest", destinationFilename);
                throw new FileOpException($"Cannot copy if source and destination are identical '{GetBaseName(destinationFilename)}'");
            }

            if ( copyMode == WriteMode.NoOverWrite )
            {
                // destination filename (combined with its containing dir) exists? - not allowed
                if ( File.Exists(destinationFilename) )
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: destination '{0}' exists", destinationFilename);
                    throw new FileOpException($"Cannot copy as destination file '{GetBaseName(destinationFilename)}' exists.");
                }
            }

            try
            {
                var sourceInfo      = new FileInfo(sourcePath);
                var destinationInfo = new FileInfo(destinationFilename);
                
                if ( sourceInfo.Exists && Directory.Exists(destinationDir) )
                {
                    // source exists, destination dir_ exists, dest file exists or not
                    using (FileStream outStream = new FileStream(sourcePath, FileMode.Open, FileSystemRights.Read, FileShare.None, blockSize, FileOptions.None))
                    using (FileStream inStream  = new FileStream(destinationFilename, File.Exists(destinationFilename) ? FileMode.Truncate : FileMode.CreateNew, FileSystemRights.Write, FileShare.None, blockSize, FileOptions.None))
                    {
                        outStream.CopyTo(inStream);
                        // Flush(true) forces the data to disk before attributes are copied and
                        // success is reported.
                        inStream.Flush(true);
                    }
                    // Attributes are copied after the streams are closed. Setting ReadOnly on the
                    // destination first would make the write fail.
                    CopyAttributes(sourceInfo, destinationInfo);
                    copied = true;
                }
                else
                {
                    if ( sourceInfo.Exists == false )
                        trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: missing source '{0}'", sourceInfo.FullName);
                    if ( Directory.Exists(destinationDir) == false )
                        trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: missing destination '{0}'", destinationDir);
                    throw new FileOpException($"Missing source '{GetBaseName(sourcePath)}' or destination '{GetBaseName(destinationDir)}' during copy");
                }
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyFile: path '{0}' -> '{1}' exception {2}", sourcePath, destinationDir, ex);
                throw new FileOpException($"Error when copying '{GetBaseName(sourcePath)}' -> '{GetBaseName(destinationDir)}': {ex.Message}", ex);
            }

            return copied;
        }


        /// <summary>
        /// Copies a directory to a destination directory.
        /// </summary>
        /// <param name="sourcePath">The full directory to copy</param>
        /// <param name="destinationDir">The full directory to copy the source into</param>
        /// <param name="recurse">Whether subdirectories are copied too</param>
        private static bool CopyDirectory(string sourcePath, string destinationDir, bool recurse, WriteMode copyMode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter=null)
        {
            trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyDirectory src '{0}' dest '{1}'", sourcePath, destinationDir);

            var sourceDirInfo = new DirectoryInfo(sourcePath);
            var destDirInfo   = new DirectoryInfo(destinationDir);

            // paths are well formed?
            if ( sourceDirInfo.Exists == false || destDirInfo.Exists == false )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "Invalid path arguments when copying directory '{0}'", sourcePath);
                throw new FileOpException($"Invalid path when copying directory '{sourcePath}'");
            }

            // Copying a directory into its own parent would target the same path.
            // sourceDirInfo.Parent is null for a drive root, which throws NullReferenceException
            // here.
            if ( Object.Equals(sourceDirInfo.Parent.FullName, destDirInfo.FullName) )
            {
                // no good, attempting to overwrite source directory with itself!
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}' to itself", sourceDirInfo.Parent.FullName);
                throw new FileOpException($"Cannot copy a directory '{sourceDirInfo.Parent.Name}' onto itself");
            }

            var pathCopyInfo = new DirectoryInfo(Path.Combine(destinationDir, sourceDirInfo.Name));
            var pathFileInfo = new FileInfo(Path.Combine(destinationDir, sourceDirInfo.Name));

            // check whether filename destination path contains a regular file with the same name as the source directory
            if ( pathFileInfo.Exists )
            {
                // no good - an existing path containing a file with the same name as a source directory
                throw new FileOpException($"Cannot copy a directory '{sourcePath}' onto file '{pathFileInfo.Name}'");
            }

            // check whether destination path exists
            if ( pathCopyInfo.Exists )
            {
                if ( copyMode == WriteMode.ForceOverwrite )
                {
                    // get rid of it, try again
                    try
                    {
                        // With ForceOverwrite the existing destination tree is removed in full
                        // before the copy. If the copy then fails partway, the old contents are
                        // already gone.
                        pathCopyInfo.Delete(true);
                    }
                    catch ( Exception ex )
                    {
                        trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}', exception '{1}'", pathCopyInfo.FullName, ex);
                        throw new FileOpException($"Error when trying to replace dir '{pathCopyInfo.Name}': {ex.Message}", ex);
                    }
                }
                else
                {
                    // already exists and we can't overwrite it
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}', path already exists", pathCopyInfo.FullName);
                    throw new FileOpException($"Copy error, destination dir '{pathCopyInfo.Name}' exists.");
                }
            }

            // finally actually create it and copy the files
            try
            {
                pathCopyInfo.Create();
                trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyDirectory: created dir '{0}'", pathCopyInfo.FullName);
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: exception during copy of '{0}': {1}", pathCopyInfo.FullName, ex);
                throw new FileOpException($"Error when copying'{pathCopyInfo.Name}': {ex.Message}", ex);
            }

            bool copiedDir = true;

            // copy files
            foreach ( FileInfo fileInfo in sourceDirInfo.GetFiles() )
            {
                // The &= makes the result false as soon as any file is filtered out. Every file is
                // still attempted, because CopyFile is called before the combine.
                copiedDir &= CopyFile(fileInfo.FullName, pathCopyInfo.FullName, copyMode, extensionFilter);
            }

            // recurse to subdirs
            if ( recurse )
            {
                foreach ( DirectoryInfo dirInfo in sourceDirInfo.GetDirectories() )
                {
                    // copy contents, recurse:
                    copiedDir &= CopyDirectory(dirInfo.FullName, pathCopyInfo.FullName, true, copyMode, extensionFilter);
                }
            }

            return copiedDir;
        }


        /// <summary>
        /// Copies multiple files/folders to a single destination
        /// </summary>
        /// <param name="sourcePaths">The list of source paths</param>
        /// <param name="destDir">The destination directory to copy them to</param>
        /// <param name="copyMode">Whether overwrite of nay existing files is permitted</param>
        public static void CopyFiles(List<string> sourcePaths, string destDir, WriteMode copyMode = WriteMode.NoOverWrite, IEnumerable<string> extensionFilter=null)
        {
            sourcePaths.ForEach((sourcePath) => CopyFileOrDirectory(sourcePath, destDir , copyMode, extensionFilter));
        }


        /// <summary>
        /// Rename a file to a new name, what more can I say
        /// </summary>
        /// <param name="oldPathName">the old name</param>
        /// <param name="newPathName">the new name</param>
        public static void RenameFile(string oldPathName, string newPathName)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(oldPathName);

            // The new name is resolved against the parent of the old path. If newPathName is
            // rooted, Path.Combine returns newPathName itself.
            var newDir = Path.Combine(dirInfo.Parent.FullName, newPathName);
            FileInfo fileInfo = new FileInfo(oldPathName);
            if ( fileInfo.Exists )
            {
                if ( IsReadOnly(fileInfo) )
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename read-only file '{0}'", oldPathName);
                    throw new FileOpException("Cannot rename read-only file.");
                }

                // A change of case only, such as "a.txt" to "A.txt", is allowed even though
                // PathExists reports the target as existing on a case-insensitive file system.
                if ( newDir.ToLower().Equals(oldPathName.ToLower()) || PathExists(newDir) == false )
                {
                    fileInfo.MoveTo(newDir);
                }
                else
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Supplied file name '{0}' already exists", newDir);
                    throw new FileOpException($"Supplied file name '{GetBaseName(newDir)}' already exists.");
                }
            }
            else
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: source '{0}' does not exist", oldPathName);
                throw new FileOpException($"Rename: source '{GetBaseName(oldPathName)}' does not exist.");
            }
        }


        /// <summary>
        /// Rename a directory to a new name, what more can I say
        /// </summary>
        /// <param name="oldPathName">old directory name (full path)</param>
        /// <param name="newPathName">new directory name (path only)</param>
        public static void RenameDir(string oldPathName, string newPathName)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(oldPathName);

            // compose a new full path after the rename
            var newDir = Path.Combine(dirInfo.Parent.FullName, newPathName);

            // check the source directory exists!
            if ( dirInfo.Exists )
            {
                // check for read only, root directory and for existence of new name attempt
                if ( IsReadOnly(dirInfo) )
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename read-only dir '{0}'", oldPathName);
                    throw new FileOpException("Cannot rename read-only directory.");
                }
 
                // check we are not at the top of the project tree
                if ( dirInfo.Parent.FullName == dirInfo.Root.FullName )
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename the top level project directory");
                    throw new FileOpException("Cannot rename the top level project directory.");
                }

                // check that the new directory name is not already being used
                if ( PathExists(newDir) )
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Supplied directory name '{0}' already exists", newDir);
                    throw new FileOpException($"Supplied directory name '{GetBaseName(newDir)}' already exists.");
                }

                // do the rename
                dirInfo.MoveTo(newDir);
            }
        }


        /// <summary>
        /// Create a new temp directory
        /// </summary>
        /// <returns>The temporary directory name</returns>
        public static string CreateTempDirectory()
        {
            try
            {
                // get temporary directory
                string tempFolder = Path.GetTempPath();

                // create subfolder, return its full path
                var randomFilename = Path.GetRandomFileName();
                var folderPath     = Path.Combine(tempFolder, randomFilename);
                var folderInfo     = Directory.CreateDirectory(folderPath);
                return folderInfo.FullName;
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "Could not create temp dir with {0}", ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Get file or directory attributes for the supplied path.
        /// </summary>
        /// <param name="path">Path to a file or directory</param>
        public static FileAttributes GetAttributes(string path)
        {
            FileAttributes attribs;
            try
            {
                var dirInfo  = new DirectoryInfo(path);
                var fileInfo = new FileInfo(path);

                if (fileInfo.Exists)
                    attribs = fileInfo.Attributes;
                else if (dirInfo.Exists)
                    attribs = dirInfo.Attributes;
                else
                    throw new InvalidOperationException($"Invalid path '{GetBaseName(path)}'");
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "SetAttributes: path '{0}' Exception {1} ", path ?? "null", ex);
                // The original exception is logged but not attached as an inner exception.
                throw new FileOpException("Error getting attributes for path");
            }
            return attribs;
        }


        /// <summary>
        /// Delete a directory and all subdirs
        /// </summary>
        /// <param name="dirPath">The directory to delete</param>
        public static void ForceDeleteDir(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                try
                {
                    var pathFiles = Directory.GetFiles(dirPath);
                    var pathDirs  = Directory.GetDirectories(dirPath);

                    // _Delete files
                    foreach ( var pathFile in pathFiles )
                    {
                        // Clearing ReadOnly before deleting lets read-only files be removed.
                        File.SetAttributes(pathFile, FileAttributes.Normal);
                        File.Delete(pathFile);
                    }

                    // _Delete subfolders
                    foreach ( var pathDir in pathDirs )
                        ForceDeleteDir(pathDir);

                    // A directory with the ReadOnly attribute would block Directory.Delete, so the
                    // attribute is cleared first.
                    File.SetAttributes(dirPath, FileAttributes.Normal);
                    Directory.Delete(dirPath, false);
                }
                catch ( Exception ex )
                {
                    trTraceSource.TraceEvent(TraceEventType.Error, 0, "ForceDeleteDir: exception {0} when deleting '{1}'", ex, dirPath);
                    //_Try direct approach - this might fail with .git dirs due to readonly attribs on _History files.
                    ForceDeleteDirSecondTry(dirPath);
                }
            }
        }


        private static void ForceDeleteDirSecondTry(string dirPath)
        {
            try
            {
                Directory.Delete(dirPath, true);
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "ForceDeleteDirSecondTry: exception {0} with path '{1}'", ex, dirPath);
                throw;
            }
        }


        /// <summary>
        /// Throws if there's insufficient free space in the destination path to copy all source paths into it
        /// </summary>
        /// <param name="sourcePaths">The list of source paths</param>
        /// <param name="destinationDir">The destination directory</param>
        private static void CheckForSufficientFreeSpace(IEnumerable<string> sourcePaths, string destinationDir, bool excludeCurrent)
        {
            // The non-short-circuit '|' evaluates CheckForMixedTarget in every case, so an empty
            // source list would throw here even when excludeCurrent is true. Callers run
            // CheckForMultipleSourceRoots first, which rejects an empty list. A copy always checks
            // free space; a move checks only when source and destination have different roots.
            if (CheckForMixedTarget(sourcePaths, destinationDir) | excludeCurrent)
            {
                long freeSpace = diskMgr.GetAvailableSpace(destinationDir);

                // compute total size required
                if (GetSizeOfPaths(sourcePaths) > freeSpace)
                    throw new FileOpException("Cannot copy/move data: not enough free space on destination drive");
            }
        }


        /// <summary>
        /// Throws if there are no source paths or the paths have multiple roots (may belong to different drives)
        /// </summary>
        /// <param name="sourcePaths">The paths accumulated as source for copy/move</param>
        /// <param name="destinationDir">The destination path for copy/move</param>
        private static void CheckForMultipleSourceRoots(IEnumerable<string> sourcePaths, string destinationDir)
        {
            // multiple files with multiple roots!!! 
            if ( !sourcePaths.Any() )
                throw new FileOpException("There are no source paths to copy/move");
            // Path.GetPathRoot is case-sensitive here, so "c:\x" and "C:\y" count as two different
            // roots.
            if ( sourcePaths.Select(Path.GetPathRoot).Distinct().Count() > 1 )
            {
                throw new FileOpException("Cannot copy/move data from more than one source drive");
            }
        }


        private static bool CheckForMixedTarget(IEnumerable<string> sourcePaths, string destinationDir)
        {
            // The roots are compared without regard to case, so "c:\" and "C:\" count as the same
            // drive. Only the first source root is used, which relies on the earlier check that
            // all sources share one root.
            return string.Equals(Path.GetPathRoot(sourcePaths.First()).ToUpper(), Path.GetPathRoot(destinationDir).ToUpper()) == false;
        }


        /// <summary>
        /// Moves multiple path sources to a destination
        /// </summary>
        /// <param name="sourcePaths">The source of all paths to be moved</param>
        /// <param name="destinationDir">The destination to move them to</param>
        /// <param name="copyMode">Whether overwrite of any existing files is permitted</param>
        /// <param name="extensionFilter">File extensions allowed to be moved</param>
        private static void MoveFiles(List<string> sourcePaths, string destinationDir, WriteMode copyMode = WriteMode.NoOverWrite,
            IEnumerable<string> extensionFilter=null)
        {
            sourcePaths.ForEach((sourcePath) =>
            {
                // A source is deleted only when CopyFileOrDirectory returns true. A file skipped
                // by the extension filter returns false and stays where it is. A directory returns
                // false if any file inside it was filtered out, so that directory keeps its
                // original contents.
                if ( CopyFileOrDirectory(sourcePath, destinationDir, copyMode, extensionFilter) )
                    DeletePath(sourcePath, true);
            });
        }


        /// <summary>
        /// Deletes a file or directory
        /// </summary>
        /// <param name="path">The path to delete</param>
        /// <param name="deleteNonEmptyDirs">Whether a directory is deleted together with its contents</param>
        private static void DeletePath(string path, bool deleteNonEmptyDirs = false)
        {
            trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeletePath called with path '{0}', deleteNonEmptyDirs={1}", path, deleteNonEmptyDirs);

            path = Path.GetFullPath(path);
            var dirInfo  = new DirectoryInfo(path);
            var fileInfo = new FileInfo(path);

            if ( !dirInfo.Exists && !fileInfo.Exists )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "DeletePath: non-existent path '{0}'", GetBaseName(path));
                throw new FileOpException($"Invalid path '{GetBaseName(path)}' for delete.");
            }

            try
            {
                if ( dirInfo.Exists )
                    dirInfo.Delete(deleteNonEmptyDirs);
                else
                    fileInfo.Delete();
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "DeletePath: delete of '{0}', exception {1}", path, ex);
                throw new FileOpException($"Error when deleting '{GetBaseName(path)}': {ex.Message}", ex);
            }
        }


        /// <summary>
        /// Deletes multiple files or directories
        /// </summary>
        /// <param name="paths">The paths to delete</param>
        /// <param name="deleteNonEmptyDirs">Whether directories are deleted together with their contents</param>
        private static void DeleteFiles(List<string> paths, bool deleteNonEmptyDirs = false)
        {
            paths.ForEach((path) => DeletePath(path, deleteNonEmptyDirs));
        }


        /// <summary>
        /// Throws if any of the paths is read-only
        /// </summary>
        /// <param name="paths">The paths to check</param>
        /// <param name="checkContents">Whether directories are checked for read-only contents rather than themselves</param>
        private static void CheckForReadOnly(IEnumerable<string> paths, bool checkContents = false)
        {
            foreach ( string path in paths )
            {
                var dirInfo  = new DirectoryInfo(Path.GetFullPath(path));
                var fileInfo = new FileInfo(Path.GetFullPath(path));

                if ( dirInfo.Exists )
                {
                    if ( checkContents )
                    {
                        // In contents mode a read-only directory itself passes.
                        // RecursiveGetFileInfoList lists the directory along with its contents,
                        // though, so its own attribute is checked there as well.
                        if ( GetReadOnlyFiles(path).Any() )
                            throw new FileOpException($"Directory '{dirInfo.Name}' contains read-only files");
                    }
                    else if ( IsReadOnly(dirInfo) )
                        throw new FileOpException($"Directory '{dirInfo.Name}' is read-only");
                }

                if ( fileInfo.Exists && IsReadOnly(fileInfo) )
                    throw new FileOpException($"Directory '{fileInfo.Name}' is read-only.");
            }
        }


        /// <summary>
        /// Finds the first path exception that lies at or below one of the supplied paths
        /// </summary>
        /// <param name="paths">The paths to check</param>
        /// <param name="pathExceptions">The path exceptions</param>
        /// <returns>The matching path exception, or null</returns>
        private static Tuple<string, string> GetPathException(IEnumerable<string> paths, IEnumerable<Tuple<string, string>> pathExceptions)
        {
            Tuple<string, string> match = null;
            if ( pathExceptions != null )
            {
                // The exceptions are materialised once, so a lazy sequence is not re-enumerated
                // for every path.
                var exceptionList = pathExceptions.ToList();
                foreach ( string path in paths )
                {
                    match = exceptionList.FirstOrDefault((t) => CheckPathIsRooted(path, t.Item1));
                    if ( match != null )
                        break;
                }
            }
            return match;
        }


        /// <summary>
        /// Throws if any of the paths may not be modified
        /// </summary>
        /// <param name="paths">The paths to check</param>
        /// <param name="doNotModifyList">The path exceptions</param>
        private static void PathExceptionsCannotBeModified(IEnumerable<string> paths, IEnumerable<Tuple<string, string>> doNotModifyList)
        {
            var tEx = GetPathException(paths, doNotModifyList);
            if ( tEx != null )
                throw new FileOpException($"Cannot modify this file path ({Path.GetFileName(tEx.Item2)})");
        }


        /// <summary>
        /// Gets the last part of a path, for display
        /// </summary>
        /// <param name="path">The path</param>
        private static string GetBaseName(string path)
        {
            try
            {
                int index = path.LastIndexOf("\\", StringComparison.Ordinal);
                // Returns the text after the last backslash, for example "C:\a\b.txt" gives
                // "b.txt". Any remaining backslashes are removed as well, so a trailing backslash
                // yields an empty string. Forward slashes are not treated as separators.
                return (index >= 0 ? path.Substring(index) : path).Replace("\\", "");
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "GetBaseName: exception {0}", ex);
                return "?";
            }
        }


        private static bool IsReadOnly(FileSystemInfo fsInfo)
        {
            return (fsInfo.Attributes & FileAttributes.ReadOnly) != 0;
        }


        private static IEnumerable<FileSystemInfo> GetReadOnlyFiles(string path)
        {
            return RecursiveGetFileInfoList(path).Where(IsReadOnly);
        }


        /// <summary>
        /// Helper to generate the size of a supplied directory or file (and all its subdirs, if appropriate) in bytes 
        /// </summary>
        /// <param name="pathList">Fully qualified path to a directory or file</param>
        /// <returns>Size of path and subpaths in bytes</returns>
        private static long GetSizeOfPath(string pathList)
        {
            // Only file lengths are counted. Directories add no bytes.
            return RecursiveGetFileInfoList(pathList).Select((fsInfo) => fsInfo as FileInfo).Where(i => i != null).Sum(fi => fi.Length);
        }


        /// <summary>
        /// Obtain total size in bytes of the supplied list of filesystem objects 
        /// </summary>
        /// <param name="pathList">List of fully qualified directories or files</param>
        /// <returns>Total size of all directories or files in bytes</returns>
        private static long GetSizeOfPaths(IEnumerable<string> pathList)
        {
            return pathList.Sum(GetSizeOfPath);
        }


        /// <summary>
        /// Recursive helper to generate all the possible directories or files contained in or referred to by the named directory or file path 
        /// </summary>
        /// <param name="pathList">Fully qualified path to a directory or file</param>
        private static IEnumerable<FileSystemInfo> RecursiveGetFileInfoList(string pathList)
        {
            var   list     = new List<FileSystemInfo>();

            try
            {
                var dirInfo = new DirectoryInfo(pathList);
                var fileInfo = new FileInfo(pathList);

                if (dirInfo.Exists)
                {
                    list.Add(dirInfo);
                    foreach ( var nfsInfo in dirInfo.EnumerateFileSystemInfos())
                        list = list.Concat(RecursiveGetFileInfoList(nfsInfo.FullName)).ToList();
                }

                if (fileInfo.Exists)
                    list.Add(fileInfo);
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "RecursiveGetFileInfoList: exception {0}", ex);
            }

            return list;
        }


        /// <summary>
        /// Copies the attributes between two FileSystemInfo objects (files, or directories)
        /// </summary>
        /// <param name="source">Original filesystem object to copy attributes from (must exist)</param>
        /// <param name="destination">Destination filesystem object to copy attributes to (must exist)</param>
        private static void CopyAttributes(FileSystemInfo source, FileSystemInfo destination)
        {
            trTraceSource.TraceEvent(TraceEventType.Verbose, 0, "CopyAttributes: src= '{0}' dest= '{1}'", source, destination);
            source.Refresh();
            // Refresh loads current attributes for both objects, so cached FileSystemInfo state is
            // not used.
            destination.Refresh();

            destination.Attributes      = source.Attributes;
        }


        /// <summary>
        /// Check whether an initial ancestor path is contained in a trailing path 
        /// </summary>
        /// <param name="tentativeDir">The new root perhaps</param>
        /// <param name="currentRoot">The current root</param>
        private static bool CheckPathIsRooted(string tentativeDir, string currentRoot)
        {
            try
            {
                // True when the tentative path equals the current root or is one of its ancestors.
                // For example, tentative "C:\a" and root "C:\a\b" match, but tentative "C:\a\b\c"
                // does not. The comparison is ordinal and case-sensitive, so paths that differ
                // only in case are not matched.
                return Path.GetFullPath(currentRoot).Equals(Path.GetFullPath(tentativeDir)) | Path.GetFullPath(currentRoot).StartsWith(Path.GetFullPath(tentativeDir + Path.DirectorySeparatorChar));
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "CheckPathIsRooted: exception {0}", ex);
                // On a malformed path this reports the path as rooted, so callers that treat a
                // match as "refuse" end up refusing the operation.
                return true;
            } 
        }


        /// <summary>
        /// Convenience method for supplying a requested directory path to create (but which may not exist)
        /// </summary>
        /// <param name="folderPath">path to create</param>
        /// <returns>The DirectoryInfo object</returns>
        public static DirectoryInfo UserCreateNewFolder(string folderPath)
        {
            trTraceSource.TraceEvent(TraceEventType.Information, 0, "UserCreateNewFolder: trying to create new folder '{0}'", folderPath);

            try
            {
                DirectoryInfo newDirectoryInfo = new DirectoryInfo(folderPath);
                if ( newDirectoryInfo.Exists == false )
                {
                    // create it
                    newDirectoryInfo.Create();
                    return newDirectoryInfo;
                }

                // The FileOpException thrown here is caught just below and wrapped a second time.
                throw new FileOpException($"Cannot create folder '{GetBaseName(folderPath)}' as it already exists");
            }
             catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "UserCreateNewFolder: path '{0}' exception {1}", folderPath, ex);
                throw new FileOpException($"Cannot create folder '{GetBaseName(folderPath)}': {ex.Message}", ex);
            }
        }


        /// <summary>
        /// Supplies destination and source directories for a copy operation
        /// </summary>
        /// <param name="sourcePaths">The list of source paths</param>
        /// <param name="destDir">The destination directory to copy to</param>
        public static void UserCopyFiles(List<string> sourcePaths, string destDir, IEnumerable<string> extensionFilter=null)
        {
            // report source paths to trace facility
            sourcePaths.ForEach((path) => trTraceSource.TraceEvent(TraceEventType.Information, 0, "UserCopyFiles: copy path '{0}' to '{1}'", path, destDir));

            // if multiple source drives then we complain, if multiple source directories then we allow
            CheckForMultipleSourceRoots(sourcePaths, destDir);

            // compute total size required for copy, complain if no room
            CheckForSufficientFreeSpace(sourcePaths, destDir, true);

            // Only the destination directory's own ReadOnly flag is checked. Source items are not
            // checked for a copy.
            CheckForReadOnly(new List<string> { destDir }, false);

            CopyFiles(sourcePaths, destDir, WriteMode.NoOverWrite, extensionFilter);

            // Check whether the caller wishes to receive file copy notifications
            UserCopyOperationEvent?.Invoke(sourcePaths);
        }


        /// <summary>
        /// Caller specifies copy destination and source directories for a move operation
        /// </summary>
        /// <param name="sourcePaths">The list of files to move</param>
        /// <param name="destDir">The destination dir</param>
        /// <param name="doNotDeleteList">List of path excludes for this operation</param>
        public static void UserMoveFiles(List<string> sourcePaths, string destDir, IEnumerable<Tuple<string, string>> doNotDeleteList, IEnumerable<string> extensionFilter)
        {
            // report source paths to trace facility
            sourcePaths.ForEach((path) => trTraceSource.TraceEvent(TraceEventType.Information, 0, "UserMoveFiles: move file '{0}' to '{1}'", path, destDir));

            // if multiple source drives then we complain, if multiple source directories then we allow and later remove
            CheckForMultipleSourceRoots(sourcePaths, destDir);

            // if not on same drive, compute total size required for copy, complain if no room
            CheckForSufficientFreeSpace(sourcePaths, destDir, false);

            // check that none of the files are read-only?
            CheckForReadOnly(sourcePaths, true);

            CheckForReadOnly(new List<string> { destDir }, false);

            // check we aren't going to modify a filename used by the other tool
            PathExceptionsCannotBeModified(sourcePaths, doNotDeleteList);                   

            try
            {
                // copy, then delete the sources
                MoveFiles(sourcePaths, destDir, WriteMode.NoOverWrite, extensionFilter);
            }
            catch ( FileOpException )
            {
                // A FileOpException is rethrown unchanged so its message is not wrapped a second
                // time.
                throw;
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "MoveFiles: dest '{0}' exception {1}", destDir, ex);
                throw new FileOpException($"Error during move to '{GetBaseName(destDir)}' {ex.Message}", ex);
            }
        }


        /// <summary>
        /// Service supporting user the deletion of files or directory(ies)
        /// </summary>
        /// <param name="paths">The paths to delete</param>
        /// <param name="doNotDeleteList">The path exceptions to deletion</param>
        public static void UserDeleteFiles(List<string> paths, IEnumerable<Tuple<string, string>> doNotDeleteList)
        {
            // report source paths to trace facility
            paths.ForEach((path) => trTraceSource.TraceEvent(TraceEventType.Information, 0, "UserDeleteFiles: delete path '{0}'", path));

            // check that none of the files are read-only?
            CheckForReadOnly(paths, true);

            // check that we aren't going to modify a filename used by the other tool
            PathExceptionsCannotBeModified(paths, doNotDeleteList);

            // delete path
            DeleteFiles(paths, true);
        }

        /// <summary>
        /// User renames a path to the new name supplied
        /// </summary>
        /// <param name="path">The object to rename</param>
        /// <param name="newName">The new name (don't include dir portion)</param>
        /// <param name="doNotRenameList">The exceptions to the path</param>
        public static void UserRenamePath(string path, string newName, IEnumerable<Tuple<string, string>> doNotRenameList)
        {
            trTraceSource.TraceEvent(TraceEventType.Information, 0, "UserRenamePath: called with path '{0}', new name '{1}'", path, newName);

            var tEx = GetPathException(new List<string> { path }, doNotRenameList);
            if ( tEx != null )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename: '{0}' is part of '{1}'", GetBaseName(path), tEx.Item2);
                throw new FileOpException($"Cannot rename: '{GetBaseName(path)}' is part of {tEx.Item2}.");
            }

            if ( Directory.Exists(path) )
                RenameDir(path, newName);
            else
                RenameFile(path, newName);
        }


        /// <summary>
        /// User sets attributes for a set of paths
        /// </summary>
        /// <param name="pathList">path to set attributes of</param>
        /// <param name="newAttributes">new attribute flags</param>
        public static void UserSetAttributes(List<string> pathList, FileAttributes newAttributes)
        {
            pathList.ForEach((path) => UserSetAttributes(path, newAttributes));
        }


        /// <summary>
        /// User sets attributes for a path
        /// </summary>
        /// <param name="path">path to set attributes of</param>
        /// <param name="newAttributes">new attribute flags</param>
        public static void UserSetAttributes(string path, FileAttributes newAttributes)
        {
            trTraceSource.TraceEvent(TraceEventType.Information, 0, "UserSetAttributes: called with path='{0}', attributes='{1}'", path, newAttributes);
            try
            {
                var dirInfo  = new DirectoryInfo(path);
                var fileInfo = new FileInfo(path);

                if (fileInfo.Exists)
                    fileInfo.Attributes = newAttributes;
                else if (dirInfo.Exists)
                    dirInfo.Attributes = newAttributes;
                else
                    throw new InvalidOperationException($"Invalid path '{GetBaseName(path)}'");
            }
            catch ( Exception ex )
            {
                trTraceSource.TraceEvent(TraceEventType.Error, 0, "SetAttributes: path '{0}' Exception {1} ", path ?? "null", ex);
                throw new FileOpException("Error setting attributes on path");
            }
        }

        // file >> wrappers for above

        public static void Zip(string zipFilePath, string dirPath, string comment = "") { archiver.Zip(zipFilePath, dirPath, comment); }
        public static void UnZip(string zipFilePath, string unpackDestPath) { archiver.UnZip(zipFilePath, unpackDestPath); }

        public static string GetComment(string zipFilePath) { return archiver.GetComment(zipFilePath); }
        public static void   SetComment(string zipFilePath, string comment) { archiver.SetComment(zipFilePath, comment); }

        public static void ReadZipEntryToStream(string zipFilePath, string fileEntryPath, Stream s) { archiver.ReadZipEntryToStream(zipFilePath, fileEntryPath, s); }
        public static IEnumerable<ZipEntryStreamData> TryGetZipEntryStreamDatas(string zipFilePath, IEnumerable<string> zipEntryPaths) { return archiver.TryGetZipEntryStreamDatas(zipFilePath, zipEntryPaths); }
        public static bool ZipEntryExists(string zipFilePath, string fileEntryPath) { return archiver.ZipEntryExists(zipFilePath, fileEntryPath); }

        public static void WriteZipEntryViaStream(string zipFilePath, string zipFileEntry, Stream s) { archiver.WriteZipEntryViaStream(zipFilePath, zipFileEntry, s); }

        public static void DiagPrintZipEntries(string zipFilePath) { archiver.DiagPrintZipEntries(zipFilePath);  }
    }
}
