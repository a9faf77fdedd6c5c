/*
 * Holds counters of network, node and socket changes together with the time the snapshot was
 * taken. Code in the same assembly fills in the counters; other code can only read them. Subtract
 * gives the field-by-field difference between two snapshots. Equality compares the counters only.
 */
using System;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class ActivitySnapshot : IEquatable<ActivitySnapshot>
    {
        private readonly DateTime _timestamp;
        private uint _networkChangeCount;
        private uint _nodeAdditionCount;
        private uint _nodeModificationCount;
        private uint _nodeRemovalCount;
        private uint _socketsChangeCount;


        public ActivitySnapshot()
        {
            // Local wall-clock time at construction; the copy constructor keeps the source's time
            // instead.
            _timestamp = DateTime.Now;
        }

        public ActivitySnapshot(ActivitySnapshot other)
        {
            _timestamp = other.Timestamp;

            NetworkChangeCount = other.NetworkChangeCount;
            NodeAdditionCount = other.NodeAdditionCount;
            NodeModificationCount = other.NodeModificationCount;
            NodeRemovalCount = other.NodeRemovalCount;
            SocketsChangeCount = other.SocketsChangeCount;
        }

        public DateTime Timestamp
        {
            get { return _timestamp; }
        }

        public uint NetworkChangeCount
        {
            get { return _networkChangeCount; }
            internal set { _networkChangeCount = value; }
        }

        public uint NodeAdditionCount
        {
            get { return _nodeAdditionCount; }
            internal set { _nodeAdditionCount = value; }
        }

        public uint NodeModificationCount
        {
            get { return _nodeModificationCount; }
            internal set { _nodeModificationCount = value; }
        }

        public uint NodeRemovalCount
        {
            get { return _nodeRemovalCount; }
            internal set { _nodeRemovalCount = value; }
        }

        public uint NodeChangeCount
        {
            // Sum of the three node counters, e.g. 2 additions, 1 modification and 0 removals give
            // 3.
            get { return NodeAdditionCount + NodeModificationCount + NodeRemovalCount; }
        }

        public uint SocketsChangeCount
        {
            get { return _socketsChangeCount; }
            internal set { _socketsChangeCount = value; }
        }

        public bool AnyActivity
        {
            // True if any counter is non-zero; e.g. only SocketsChangeCount at 1 still counts as
            // activity.
            get { return (NetworkChangeCount > 0) || (NodeChangeCount > 0) || (SocketsChangeCount > 0); }
        }

        /// <summary>
        /// Builds a new snapshot whose counters are this one's minus other's, field by field, e.g.
        /// 7 node additions minus 4 gives 3; its timestamp is the time of the call, not either
        /// input's.
        /// </summary>
        public ActivitySnapshot Subtract(ActivitySnapshot other)
        {
            return new ActivitySnapshot
            {
                NetworkChangeCount = NetworkChangeCount - other.NetworkChangeCount,
                NodeAdditionCount = NodeAdditionCount - other.NodeAdditionCount,
                NodeModificationCount = NodeModificationCount - other.NodeModificationCount,
                NodeRemovalCount = NodeRemovalCount - other.NodeRemovalCount,
                SocketsChangeCount = SocketsChangeCount - other.SocketsChangeCount,
            };
        }

        public bool Equals(ActivitySnapshot other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Timestamps are not compared, so snapshots taken at different times with the same
            // counters are equal.
            return NetworkChangeCount == other.NetworkChangeCount
                && NodeAdditionCount == other.NodeAdditionCount
                && NodeModificationCount == other.NodeModificationCount
                && NodeRemovalCount == other.NodeRemovalCount
                && SocketsChangeCount == other.SocketsChangeCount;
        }
    }
}
