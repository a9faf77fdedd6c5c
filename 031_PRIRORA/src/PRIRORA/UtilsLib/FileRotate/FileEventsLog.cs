using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// The events of one rotated file, oldest first.
    /// </summary>
    public sealed class FileEventsLog
    {
        private readonly List<FileEventRecord> m_records = new List<FileEventRecord>();

        /// <summary>
        /// A copy of the records, oldest first.
        /// </summary>
        public IEnumerable<FileEventRecord> AllEvents
        {
            get { lock (m_records) { return m_records.ToArray(); } }
        }

        public bool HasEvent(FileEvent fileEvent)
        {
            return AllEvents.Any(record => record.Event == fileEvent);
        }

        /// <summary>
        /// The oldest record of the event, or null when there is none.
        /// </summary>
        public FileEventRecord GetLeastRecentRecordOfEvent(FileEvent fileEvent)
        {
            return AllEvents.FirstOrDefault(record => record.Event == fileEvent);
        }

        /// <summary>
        /// The newest record of the event, or null when there is none.
        /// </summary>
        public FileEventRecord GetMostRecentRecordOfEvent(FileEvent fileEvent)
        {
            return AllEvents.LastOrDefault(record => record.Event == fileEvent);
        }

        internal void Add(FileEventRecord record)
        {
            lock (m_records)
            {
                m_records.Add(record);
            }
        }
    }
}
