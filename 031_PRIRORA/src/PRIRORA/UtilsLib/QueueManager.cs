using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// The action queues of the process, each with the index it was registered under.
    /// </summary>
    public static class QueueManager
    {
        private static readonly object sm_Lock = new object();
        private static readonly List<QueueInfo> sm_Queues = new List<QueueInfo>();
        private static int sm_NextIndex;

        public class QueueInfo
        {
            public int QueueIndex { get; set; }

            public PcActionQueue Queue { get; set; }
        }

        /// <summary>A snapshot of the registered queues, in the order they were registered.</summary>
        public static List<QueueInfo> GetQueues()
        {
            lock (sm_Lock)
            {
                return sm_Queues.ToList();
            }
        }

        internal static void Register(PcActionQueue queue)
        {
            lock (sm_Lock)
            {
                sm_Queues.Add(new QueueInfo { QueueIndex = sm_NextIndex++, Queue = queue });
            }
        }

        internal static void Unregister(PcActionQueue queue)
        {
            lock (sm_Lock)
            {
                sm_Queues.RemoveAll(info => info.Queue == queue);
            }
        }
    }
}
