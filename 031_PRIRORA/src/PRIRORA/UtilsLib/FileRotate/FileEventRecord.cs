using System;

namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// One event on a rotated file: which file, by sequence number and path, what happened and when.
    /// </summary>
    public sealed class FileEventRecord
    {
        public FileEventRecord(ulong sequenceNumber, FileEvent fileEvent, string filePath, DateTime time)
        {
            SequenceNumber = sequenceNumber;
            Event = fileEvent;
            FilePath = filePath;
            Time = time;
        }

        public ulong SequenceNumber { get; }

        public FileEvent Event { get; }

        public string FilePath { get; }

        public DateTime Time { get; }

        public override string ToString()
        {
            return string.Format("{0} {1} \"{2}\" at {3}", Event, SequenceNumber, FilePath, Time);
        }
    }
}
