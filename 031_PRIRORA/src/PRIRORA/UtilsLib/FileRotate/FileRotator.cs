using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// Keeps an object in a rotation of sequenced files: each write goes to the file of its
    /// sequence number and only the newest <c>rotatedFileCount</c> files are kept; a read takes the
    /// newest file that can be read. Every read and write is logged per file.
    /// </summary>
    public sealed class FileRotator
    {
        private readonly IComposesSequencedFilePaths m_pathComposer;
        private readonly int m_rotatedFileCount;
        private readonly TraceSource m_traceSource;
        private readonly object m_lock = new object();
        private readonly SortedDictionary<ulong, RotatedFileStatus> m_files = new SortedDictionary<ulong, RotatedFileStatus>();

        public FileRotator(IComposesSequencedFilePaths pathComposer, int rotatedFileCount, TraceSource traceSource)
        {
            PriroraAssert.Assert(pathComposer != null, "pathComposer != null");
            PriroraAssert.Assert(rotatedFileCount > 0, "rotatedFileCount > 0");
            m_pathComposer = pathComposer;
            m_rotatedFileCount = rotatedFileCount;
            m_traceSource = traceSource;
        }

        /// <summary>
        /// The files of the rotation, oldest sequence number first.
        /// </summary>
        public IEnumerable<RotatedFileStatus> AllFilesStatuses
        {
            get { lock (m_lock) { return m_files.Values.ToArray(); } }
        }

        /// <summary>
        /// Takes the files already on disk into the rotation.
        /// </summary>
        public void InitialiseFromExistingSequenceNumbers()
        {
            lock (m_lock)
            {
                foreach (var sequenceNumber in m_pathComposer.InitialSequenceNumbers)
                    GetStatus(sequenceNumber);
            }
        }

        /// <summary>
        /// Tries the files from the newest sequence number down and returns the first object read.
        /// When nothing is read, <paramref name="sequenceNumber"/> is 0 and <paramref name="filePath"/>
        /// null if there was no file, or else they name the newest file that failed.
        /// </summary>
        public T ReadFromRotatedFile<T>(RotatedFileReadOperation<T> operation, out ulong sequenceNumber, out string filePath) where T : class
        {
            var trace = operation.TraceSource ?? m_traceSource;
            sequenceNumber = 0;
            filePath = null;

            lock (m_lock)
            {
                foreach (var status in m_files.Values.Reverse().ToArray())
                {
                    if (!operation.FileExists(status.FilePath))
                        continue;

                    if (filePath == null)
                    {
                        sequenceNumber = status.SequenceNumber;
                        filePath = status.FilePath;
                    }

                    T result = null;
                    try
                    {
                        result = operation.Read(status.FilePath);
                    }
                    catch (Exception exception)
                    {
                        trace?.TraceEvent(TraceEventType.Warning, 0, "Failed to read \"{0}\": {1}", status.FilePath, exception.Message);
                    }

                    if (result == null)
                    {
                        Log(status, FileEvent.FailedRead);
                        continue;
                    }

                    Log(status, FileEvent.Read);
                    sequenceNumber = status.SequenceNumber;
                    filePath = status.FilePath;
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the object to the file of its sequence number, or of the next number after the
        /// newest file when the object's number is not newer (so a writer whose numbering started
        /// again never has its file rotated out at once), then deletes the files older than the
        /// newest <c>rotatedFileCount</c>. Returns false when the write failed; nothing is deleted
        /// then.
        /// </summary>
        public bool WriteToRotatedFile<T>(RotatedFileWriteOperation<T> operation) where T : class
        {
            var trace = operation.TraceSource ?? m_traceSource;

            lock (m_lock)
            {
                var newest = m_files.Count > 0 ? m_files.Keys.Max() : 0UL;
                var status = GetStatus(operation.SequenceNumber > newest || m_files.Count == 0 ? operation.SequenceNumber : newest + 1);

                bool written;
                try
                {
                    written = operation.Write(operation.ToWrite, status.FilePath);
                }
                catch (Exception exception)
                {
                    trace?.TraceEvent(TraceEventType.Warning, 0, "Failed to write \"{0}\": {1}", status.FilePath, exception.Message);
                    written = false;
                }

                Log(status, written ? FileEvent.Write : FileEvent.FailedWrite);
                if (!written)
                    return false;

                foreach (var old in m_files.Values.Reverse().Skip(m_rotatedFileCount).ToArray())
                {
                    try
                    {
                        if (operation.FileExists(old.FilePath))
                            operation.DeleteFile(old.FilePath);
                        m_files.Remove(old.SequenceNumber);
                    }
                    catch (Exception exception)
                    {
                        trace?.TraceEvent(TraceEventType.Warning, 0, "Failed to delete \"{0}\": {1}", old.FilePath, exception.Message);
                    }
                }

                return true;
            }
        }

        private RotatedFileStatus GetStatus(ulong sequenceNumber)
        {
            RotatedFileStatus status;
            if (!m_files.TryGetValue(sequenceNumber, out status))
            {
                status = new RotatedFileStatus(sequenceNumber, m_pathComposer.ComposeFilePath(sequenceNumber));
                m_files.Add(sequenceNumber, status);
            }
            return status;
        }

        private static void Log(RotatedFileStatus status, FileEvent fileEvent)
        {
            status.EventsLog.Add(new FileEventRecord(status.SequenceNumber, fileEvent, status.FilePath, DateTime.Now));
        }
    }
}
