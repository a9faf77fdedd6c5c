/*
 * Moves the current run's log, syslog and dump files into a per-run folder, zips that folder and
 * then deletes the oldest zips under the base log directory until their size fits a limit.
 * ArchiveLogs takes a machine-wide named mutex so only one process does the move step at a time.
 * ArchiveLogsImpl moves the files, then chains ArchiveDirectory and TrimZips on thread-pool tasks.
 * Separately, Init wires ArchiveFile to the SeveritySetter event, so each single file reported as
 * ready is zipped beside itself and then deleted. Both paths use IsLogFileInUse, which treats a
 * file as busy when it cannot be opened exclusively.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using ICSharpCode.SharpZipLib.Zip;

    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Class to take care of archiving log files.
    /// </summary>
    public static class LogFileArchiver
    {
        /// <summary>
        /// Shared by every method here; failures are written to this source rather than thrown to
        /// callers.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LogFileArchiver", SourceLevels.Information);

        /// <summary>
        /// Sets up archiving connections.
        /// </summary>
        public static void Init()
        {
            // The handler is an anonymous lambda, so it cannot be unsubscribed, and calling Init
            // twice makes ArchiveFile run twice per event.
            Singleton<SeveritySetter>.Instance.FileAvailableForArchiving +=
                (o, e) => ArchiveFile(e);
        }

        /// <summary>
        /// Ensures that logs exist in zip format for each non-empty uni-log file and that the total size of the zips is
        /// below the maximum. This method archives logs synchronously. Only one instance of a class can execute this
        /// method.
        /// </summary>
        /// <param name="maxArchivedLogFileSizeBytes">
        /// Maximum allowed size of the zips, in bytes.
        /// </param>
        public static void ArchiveLogs(long maxArchivedLogFileSizeBytes = 128L * 1024 * 1024)
        {
            // Covers mutex creation and anything ArchiveLogsImpl throws, so no exception ever
            // leaves this method.
            try
            {
                // A named mutex is visible to other processes on the machine; passing false means
                // it is not acquired when created.
                using (var mutex = new Mutex(false, "Example Vendor Archive Logs"))
                {
                    bool ownsMutex = false;
                    try
                    {
                        try
                        {
                            // A zero timeout only tests the mutex: if another process holds it,
                            // this returns false and the sweep is skipped, not queued.
                            ownsMutex = mutex.WaitOne(0);
                        }
                        catch (AbandonedMutexException)
                        {
                            // This means that the previous instance exited abnormally. Still OK to do the archiving.
                            ownsMutex = true;
                        }

                        if (ownsMutex)
                        {
                            ArchiveLogsImpl(maxArchivedLogFileSizeBytes);
                        }
                    }
                    finally
                    {
                        // ReleaseMutex throws when called by a thread that does not own the mutex,
                        // hence the guard. The zip and trim tasks started by ArchiveLogsImpl may
                        // still run after this release, so the mutex covers only the move step.
                        if (ownsMutex)
                        {
                            mutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "ArchiveLogs failed with: {0}",
                    ex);
            }
        }

        /// <summary>
        /// Implementation of <see cref="LogFileArchiver.ArchiveLogs"/>.
        /// </summary>
        /// <param name="maxArchivedLogFileSizeBytes">see <see cref="LogFileArchiver.ArchiveLogs"/>.</param>
        private static void ArchiveLogsImpl(long maxArchivedLogFileSizeBytes)
        {
            var currentLogFileDirectory = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir);

            // Each build type gets its own run folder. For a build type X, the patterns are
            // "*X.log", "*X_Cont.log", "*X.zip" and "*X_Cont.zip".
            foreach (string buildType in PRIRORA.UtilsLib.ProcessUtil.BuildTypes)
            {
                var logFiles = currentLogFileDirectory.EnumerateFiles("*" + buildType + ".log").ToList();
                logFiles.AddRange(currentLogFileDirectory.EnumerateFiles("*" + buildType + "_Cont.log"));
                logFiles.AddRange(currentLogFileDirectory.EnumerateFiles("*" + buildType + ".zip"));
                logFiles.AddRange(currentLogFileDirectory.EnumerateFiles("*" + buildType + "_Cont.zip"));
                // Syslog files are added only when this build type found files of its own. The
                // first such build type moves them, so later ones find them gone unless they were
                // in use.
                if (logFiles.Count > 0)
                {
                    logFiles.AddRange(currentLogFileDirectory.EnumerateFiles("SyslogMessages_*.log"));
                    logFiles.AddRange(currentLogFileDirectory.EnumerateFiles("SyslogMessages_*.zip"));
                }

                // Dumps are added for every build type, so dump files alone are enough to create a
                // run folder; the first build type to reach here moves them.
                logFiles.AddRange(currentLogFileDirectory.EnumerateFiles("*.dmp"));

                if (logFiles.Count > 0)
                {
                    // Sorting by creation time, oldest first, makes logFiles[0] the earliest file,
                    // whose timestamp names the run folder.
                    logFiles.Sort(
                        (f1, f2) =>
                        {
                            if (f1.CreationTime < f2.CreationTime)
                            {
                                return -1;
                            }

                            if (f1.CreationTime > f2.CreationTime)
                            {
                                return 1;
                            }

                            return 0;
                        });

                    DateTime creationDateTime = logFiles[0].CreationTime;
                    // The name is "Run_", then the creation time as
                    // year_month_day_hour_minute_second, then "_" and the build type.
                    // CreateDirectory returns the existing folder if one is already there, so two
                    // sweeps with the same earliest file share a folder.
                    var archivedLogFileDirectory =
                        Directory.CreateDirectory(
                            Path.Combine(
                                SystemFilePaths.BaseLogFileDir,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "Run_{0}_{1}",
                                    creationDateTime.ToString(
                                        "yyyy_MM_dd_HH_mm_ss",
                                        CultureInfo.InvariantCulture),
                                    buildType)));

                    bool moveOccurred = false;
                    foreach (FileInfo logFile in logFiles)
                    {
                        try
                        {
                            // Files still held open, for example by a logger, stay in place for a
                            // later sweep. The check and the move are separate steps, so a file
                            // opened in between makes MoveTo throw, and that error is logged.
                            if (!IsLogFileInUse(logFile.FullName))
                            {
                                // MoveTo throws if the run folder already holds a file with this
                                // name; the catch logs it and the file stays where it is.
                                logFile.MoveTo(Path.Combine(archivedLogFileDirectory.FullName, logFile.Name));
                                moveOccurred = true;
                            }
                            else
                            {
                                s_trace.TraceEvent(
                                    System.Diagnostics.TraceEventType.Information,
                                    0,
                                    "Not archiving log file {0}. File is in use.",
                                    logFile.FullName);
                            }
                        }
                        catch (Exception e)
                        {
                            s_trace.TraceEvent(
                                System.Diagnostics.TraceEventType.Error,
                                0,
                                "Cannot archive log file {0} with: {1}",
                                logFile.FullName,
                                e);
                        }
                    }

                    // ArchiveLogs returns before zipping and trimming finish. TrimZips is a
                    // continuation with no status filter, so it runs however the zip task ends.
                    if (moveOccurred)
                    {
                        Task.Run(() => ArchiveDirectory(archivedLogFileDirectory))
                            .ContinueWith(t => TrimZips(maxArchivedLogFileSizeBytes), TaskScheduler.Default);
                    }
                    else
                    {
                        try
                        {
                            // The non-recursive Delete only succeeds on an empty folder, and
                            // nothing was moved into this one.
                            archivedLogFileDirectory.Delete();
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(
                                System.Diagnostics.TraceEventType.Error,
                                0,
                                "Cannot delete empty directory with: {0}",
                                ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Archives a log file.
        /// </summary>
        /// <param name="file">Log file to be archived.</param>
        public static void ArchiveFile(FileCanBeArchivedEventArgs file)
        {
            // Fire-and-forget, so the thread raising the event is not held up by the wait of up to
            // 5 seconds.
            Task.Run(
                () =>
                    {
                        try
                        {
                            // Polls every 100 ms for up to 5000 ms. A null or empty path fails
                            // File.Exists, counts as not in use, and is then rejected by the next
                            // check.
                            if (WaitWhileLogFileInUse(file.Path, 5000))
                            {
                                if (string.IsNullOrEmpty(file.Path))
                                {
                                    return;
                                }

                                var directoryName = Path.GetDirectoryName(file.Path);
                                // For example, ".../App.log" becomes ".../App.zip" in the same
                                // folder. The zip is built without recursion, with the file name
                                // passed as its filter.
                                var archiveName = Path.ChangeExtension(file.Path, "zip");
                                var fileName = Path.GetFileName(file.Path);
                                var zip = new FastZip();
                                zip.CreateZip(archiveName, directoryName, false, fileName);
                                // The original is deleted only after CreateZip returns; if zipping
                                // throws, the log stays and the catch records the error.
                                File.Delete(file.Path);
                            }
                            else
                            {
                                s_trace.TraceEvent(
                                    System.Diagnostics.TraceEventType.Warning,
                                    0,
                                    "Could not archive file '" + file.Path + "' as the file is still in use.");
                            }
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(
                                System.Diagnostics.TraceEventType.Error,
                                0,
                                "Could not archive file with: {0}",
                                ex);
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
        }

        /// <summary>
        /// Compresses a directory.
        /// </summary>
        /// <param name="dir">Directory to compress.</param>
        private static void ArchiveDirectory(DirectoryInfo dir)
        {
            try
            {
                // Pool threads are reused, so the debug name set here is cleared in the finally
                // block.
                ThreadManager.AddAndSetDebugName("ArchiveDirectory");
                string directoryPath = dir.FullName;
                // The run folder name has no extension unless the build type contains a dot, so
                // ".zip" is appended and the archive sits beside the folder.
                string archivePath = Path.ChangeExtension(directoryPath, "zip");
                var zip = new FastZip();
                // Recursion on with a null filter puts the whole folder into the zip.
                zip.CreateZip(archivePath, directoryPath, true, null);
                // The folder and the moved files are removed only after the zip has been written;
                // on failure they remain and the error is logged.
                dir.Delete(true);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "ArchiveDirectory failed with: {0}",
                    ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Trims the zips in the logs directory by deleting the oldest zips.
        /// </summary>
        /// <param name="maxArchivedLogFileSizeBytes">Maximum allowed size, in bytes, of the zips.</param>
        private static void TrimZips(long maxArchivedLogFileSizeBytes)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TrimZips");
                var baseDir = new DirectoryInfo(SystemFilePaths.BaseLogFileDir);
                // Picks up every zip at any depth, so it includes the run archives and the
                // per-file zips from ArchiveFile.
                var archives = baseDir.EnumerateFiles("*.zip", SearchOption.AllDirectories).ToList();
                archives.Sort((firstItem, secondItem) => firstItem.CreationTime.CompareTo(secondItem.CreationTime));
                // The total is the sum of lengths converted once, while each deletion subtracts
                // that file's own conversion, so size is a running estimate.
                long size =
                    FileSizeUtils.FileLengthToDiskSize(
                        archives.Sum(fi => fi.Length));

                if (size > maxArchivedLogFileSizeBytes)
                {
                    s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Warning,
                        0,
                        "Zip files have exceeded maximum size ({0} B vs {1} B). Trimming zips.",
                        size,
                        maxArchivedLogFileSizeBytes);
                }

                int i;
                // Deletes oldest first until the estimate is within the limit or the list runs
                // out. Example: limit 100 with archives of 40, 50 and 30 gives a total of 120;
                // deleting the 40 leaves 80, the loop stops and i is 1.
                for (i = 0; (size > maxArchivedLogFileSizeBytes) && (i < archives.Count); ++i)
                {
                    long archiveSize = FileSizeUtils.FileLengthToDiskSize(archives[i].Length);
                    try
                    {
                        s_trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Information,
                            0,
                            "Deleting file {0}",
                            archives[i].FullName);
                        archives[i].Delete();
                    }
                    catch (Exception e)
                    {
                        s_trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Error,
                            0,
                            "Cannot delete file {0} with: {1}.",
                            archives[i].FullName,
                            e);
                    }

                    // The size is subtracted even when Delete failed, so the loop can stop while
                    // the files on disk still exceed the limit.
                    size -= archiveSize;
                }

                // i counts attempted deletions, including ones that failed.
                if (i > 0)
                {
                    s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Information,
                        0,
                        "Deleted {0} files. Size is now {1} B.",
                        i,
                        size);
                }

                // Runs even when nothing was deleted, clearing folders left empty by trimming or
                // by earlier sweeps.
                DeleteEmptyDirectories(baseDir);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "TrimZips failed with: {0}.",
                    ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Deletes all the empty directories in the given directory.
        /// </summary>
        /// <param name="dir">Directory to search.</param>
        private static void DeleteEmptyDirectories(DirectoryInfo dir)
        {
            // Recursing first means a parent whose only contents were empty subfolders becomes
            // empty and is removed in the same pass.
            foreach (var subDir in dir.EnumerateDirectories())
            {
                try
                {
                    DeleteEmptyDirectories(subDir);
                    // The current log directory is kept even when empty, because new logs are read
                    // from there.
                    if (!subDir.EnumerateFileSystemInfos().Any() &&
                        !string.Equals(subDir.FullName, SystemFilePaths.CurrentLogFileDir))
                    {
                        s_trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Information,
                            0, 
                            "Deleting empty directory {0}",
                            subDir.FullName);
                        subDir.Delete();

                        // we need to give the OS sufficient time to delete the directory,
                        // if it has just been deleted spin now until we are sure it really has
                        // been deleted ( if we don't this can intermittent mess up .. readme.txt copying )
                        int retryAttempts = 5;
                        // Exists is cached by DirectoryInfo until Refresh, so the loop refreshes
                        // and waits up to five times at 10 ms, about 50 ms in all.
                        while (subDir.Exists && retryAttempts-- > 0)
                        {
                            subDir.Refresh();
                            Thread.Sleep(10);
                        }
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        0,
                        "Could not delete directory {0} with: {1}",
                        subDir.FullName,
                        e);
                }
            }
        }

        /// <summary>
        /// Waits (up to a maximum specified period) for a log file to become available.
        /// </summary>
        /// <param name="logFile">Name of the log file.</param>
        /// <param name="millisecondsTimeout">Maximum time to wait, in ms.</param>
        /// <returns>True if the file is free after
        /// the wait; false otherwise.</returns>
        private static bool WaitWhileLogFileInUse(string logFile, int millisecondsTimeout)
        {
            int endTickCount = Environment.TickCount + millisecondsTimeout;
            bool inUse;
            // The file is checked at least once even with a zero timeout, and the 100 ms sleep can
            // push the total wait past the timeout by up to one interval.
            while ((inUse = IsLogFileInUse(logFile)) && (Environment.TickCount < endTickCount))
            {
                Thread.Sleep(100);
            }

            // Reports the result of the last check made.
            return !inUse;
        }

        /// <summary>
        /// Determines whether the specified log file is in use.
        /// </summary>
        /// <param name="logFile">Name of the log file.</param>
        /// <returns>
        ///   <c>true</c> if the file is in use; <c>false</c> if not.
        /// </returns>
        private static bool IsLogFileInUse(string logFile)
        {
            // A missing file counts as not in use, so WaitWhileLogFileInUse returns true at once
            // for it.
            if (File.Exists(logFile))
            {
                // There isn't a direct way to ask a file if it is in use, so 
                // we attempt to open it and catch the exception
                try
                {
                    // FileShare.None fails with an IOException if any other handle is open.
                    // UnauthorizedAccessException does not derive from IOException, so it
                    // propagates to the caller's catch.
                    using (
                        new FileStream(
                            logFile,
                            FileMode.Open,
                            FileAccess.Read,
                            FileShare.None))
                    {
                    }
                }
                catch (IOException)
                {
                    return true;
                }
            }

            // ...otherwise if we can open it (done above) we assume the file isn't in use
            return false;
        }
    }
}
