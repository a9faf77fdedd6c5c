using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// One file of the rotation, by sequence number and path, with what has happened to it.
    /// </summary>
    public sealed class RotatedFileStatus
    {
        internal RotatedFileStatus(ulong sequenceNumber, string filePath)
        {
            SequenceNumber = sequenceNumber;
            FilePath = filePath;
            EventsLog = new FileEventsLog();
        }

        public ulong SequenceNumber { get; }

        public string FilePath { get; }

        public FileEventsLog EventsLog { get; }
    }

    public static class RotatedFileStatusExtensions
    {
        /// <summary>
        /// Files that were read, by the time of their first read, oldest first; files never read
        /// come last.
        /// </summary>
        public static IEnumerable<RotatedFileStatus> OrderByLeastRecentlyRead(this IEnumerable<RotatedFileStatus> statuses)
        {
            return statuses.OrderBy(status => TimeOf(status.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read), DateTime.MaxValue));
        }

        /// <summary>
        /// Files that were written, by the time of their last write, newest first; files never
        /// written come last.
        /// </summary>
        public static IEnumerable<RotatedFileStatus> OrderByMostRecentlyWritten(this IEnumerable<RotatedFileStatus> statuses)
        {
            return statuses.OrderByDescending(status => TimeOf(status.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write), DateTime.MinValue));
        }

        public static IEnumerable<RotatedFileStatus> OrderByDescendingSequenceNumber(this IEnumerable<RotatedFileStatus> statuses)
        {
            return statuses.OrderByDescending(status => status.SequenceNumber);
        }

        private static DateTime TimeOf(FileEventRecord record, DateTime none)
        {
            return record != null ? record.Time : none;
        }
    }
}
