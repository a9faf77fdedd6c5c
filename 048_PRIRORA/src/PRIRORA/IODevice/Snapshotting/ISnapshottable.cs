using System.Collections.Generic;

namespace PRIRORA.IODevice.Snapshotting
{
    /// <summary>
    /// A numbered device I/O whose parameter states can be taken into and applied from a snapshot.
    /// </summary>
    public interface ISnapshottable
    {
        ushort Number { get; }

        Dictionary<object, object> TakeSnapshot();

        bool ApplySnapshot(Snapshot snapshot);
    }
}
