using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// This is a general component for handling signal lock status that
    /// can be used by any device driver. There are various cases of how a device
    /// might report signal lock. They vary from one signal for the whole
    /// hardware set to an independent signal for each port. In those cases, the
    /// same component might be used, configured with the right number of port
    /// statuses and connected to the right hardware.
    ///
    /// A driver using this component should make a member variable of it and
    /// initially configure it with the right number of ports.
    /// </summary>
    public sealed class HardwareRangeSignalLockUpdateHandler
    {
        /// <summary>
        /// A statuses data array for each redundancy rank, with one bool per
        /// I/O port. These are lock statuses.
        /// </summary>
        private Dictionary<RedundancyRank, bool[]> lockStatuses;

        /// <summary>
        /// Number of I/O ports handled for which this component remembers
        /// status.
        /// </summary>
        private int statusCount;

        /// <summary>
        /// Raised when a signal lock status is reported or re-announced.
        /// </summary>
        public event EventHandler<SignalLockEventArgs> SignalLockStatusChanged;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HardwareRangeSignalLockUpdateHandler()
        {
        }

        /// <summary>
        /// Convert a Boolean to Port Lock.
        /// </summary>
        private static PortLock ToPortLock(bool isLocked)
        {
            // True maps to PortLock.On and false to PortLock.Off; no other PortLock value is ever
            // produced here.
            return (isLocked ? PortLock.On : PortLock.Off);
        }

        /// <summary>
        /// This allows a driver to define how many ports it is responsible
        /// for. Setting it allocates a cleared status array per redundancy
        /// rank.
        /// </summary>
        public int StatusCount
        {
            get
            {
                return statusCount;
            }
            set
            {
                // Setting the count discards all remembered statuses, even when the value is the
                // same as before.
                statusCount = value;
                lockStatuses =
                    new Dictionary<RedundancyRank, bool[]>();
                // One array is made per RedundancyRank value, so any rank can be looked up without
                // a missing-key check once the count is set.
                foreach (RedundancyRank script in
                    Enum.GetValues(typeof(RedundancyRank)))
                {
                    // New bool arrays start all false, so ports read as unlocked until the
                    // hardware reports them.
                    lockStatuses.Add(script, new bool[statusCount]);
                }
            }
        }

        /// <summary>
        /// Trigger a signal lock status value rebroadcast for all ports,
        /// from our remembered values.
        /// </summary>
        public void ReAnnounceAllSignalLockStatuses(
            RedundancyRank dspCoreRedundancyRank
        )
        {
            // Before StatusCount is set nothing has been remembered, so nothing is announced; the
            // call is then a no-op.
            if (lockStatuses != null)
            {
                bool[] collection = lockStatuses[dspCoreRedundancyRank];
                // One event is raised per port in index order, including ports never reported,
                // which go out as Off.
                for (int index = 0; index < collection.Length; index++)
                {
                    PortLock result = ToPortLock(collection[index]);
                    OnSignalLockStatusChanged(
                        new SignalLockEventArgs(
                            dspCoreRedundancyRank,
                            index,
                            result
                        )
                    );
                }
            }
        }

        /// <summary>
        /// This is the expected entry point for when the driver has learned a
        /// signal lock status from the device hardware.
        /// Returns void.
        /// </summary>
        public void ProcessStatusReportedByHardware(
            int index,
            bool status,
            RedundancyRank dspCoreRedundancyRank
        )
        {
            // 1) Confirm that there is a slot configured for this port.
            bool[] collection = lockStatuses[dspCoreRedundancyRank];
            // Before StatusCount is set, lockStatuses is null and the lookup above throws
            // NullReferenceException before this check runs.
            if (index < 0 || index >= collection.Length)
            {
                // An index that is out of range is rejected before anything is stored or
                // announced.
                throw new System.ArgumentOutOfRangeException("index");
            }

            // 2) Remember this status value for this port.
            collection[index] = status;

            // 3) Inform any listeners about the status update.
            OnSignalLockStatusChanged(
                new SignalLockEventArgs(
                    dspCoreRedundancyRank,
                    index,
                    ToPortLock(status)
                )
            );
        }

        /// <summary>
        /// This method relays the event to listeners.
        /// </summary>
        private void OnSignalLockStatusChanged(SignalLockEventArgs args)
        {
            // Copying the delegate first means a handler removed on another thread cannot make the
            // null check and the call see different values.
            System.EventHandler<SignalLockEventArgs> EventHandler = SignalLockStatusChanged;
            if (EventHandler != null) EventHandler(this, args);
        }
    }
}
