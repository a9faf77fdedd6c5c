using System;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// This is a general component for controlling logic redundancy that can
    ///  be used by any device driver. Derived classes decide how the
    ///  hardware control relates to logical redundancy indexes.
    /// </summary>
    public class RedundancyController
    {
        /// <summary>
        /// Number of redundant path statuses the hardware reports.
        /// </summary>
        private int numReportedStatuses;

        /// <summary>
        /// This is the number of components in the state container that this
        ///  redundancy controller implementation expects to see as arguments
        /// to calls to do setting-per-index. This value gets filled in when
        /// the HardwareRedundancyApplier is given to this controller.
        /// </summary>
        private int numSettableStates;

        /// <summary>
        /// The hardware interface that applies redundancy states.
        /// </summary>
        private IAppliesRedundancyToHardware hardwareRedundancyApplier;

        /// <summary>
        /// Raised when the hardware reports a redundancy status.
        /// </summary>
        public event EventHandler<RedundancyStatusEventArgs>
            ReceivedUpdateFromHardware;

        /// <summary>
        /// Implements the hardware redundancy control interface.
        /// </summary>
        public IAppliesRedundancyToHardware HardwareRedundancyApplier
        {
            get
            {
                return hardwareRedundancyApplier;
            }
            set
            {
                // A null value throws NullReferenceException on the next line after the field has
                // been stored, and the derived hook never runs.
                hardwareRedundancyApplier = value;

                // Get the size of the device for reported states vector.
                //  This should not change.
                numReportedStatuses = hardwareRedundancyApplier.NumReportedStatuses;

                // Get the size of the device for settable states vector.
                //  This should not change.
                NumSettableStates = HardwareRedundancyApplier.NumSettableStates;

                // Called last so the derived class sees both counts already set.
                HandleObtainedHardwareRedundancyApplier();
            }
        }

        /// <summary>
        /// Property is accessed in derived classes.
        /// </summary>
        public int NumSettableStates
        {
            get
            {
                return numSettableStates;
            }
            private set
            {
                numSettableStates = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RedundancyController()
        {
        }

        /// <summary>
        /// Called when the hardware redundancy applier has been set; derived
        /// classes override this.
        /// </summary>
        protected virtual void HandleObtainedHardwareRedundancyApplier()
        {
        }

        /// <summary>
        /// Bounds checking helper function, for an index into reported status 
        /// vector.
        /// </summary>
        protected bool IndexSpecifiesValidReportedStatus(int index)
        {
            // Reported and settable counts can differ, so each index kind has its own check; a
            // count of zero rejects every index.
            return index >= 0 && index < numReportedStatuses;
        }

        /// <summary>
        /// Bounds checking helper function, for an index into state vector.
        /// </summary>
        protected bool IndexSpecifiesValidSettableState(int index)
        {
            return index >= 0 && index < NumSettableStates;
        }

        /// <summary>
        /// This is the interface for when the hardware reports its redundancy
        /// status, e.g., a cable has been removed from its primary port.
        /// </summary>
        public void ProcessRedundancyStatusReportedByHardware(
            RedundancyRank dspCoreRedundancyRank,
            int index,
            RedundancyStatus redundancyStatus
        )
        {
            // The check uses only the reported count; the rank is passed through without a check.
            if (!IndexSpecifiesValidReportedStatus(index))
            {
                throw new System.ArgumentOutOfRangeException("index");
            }

            // No state is kept here; each report is only passed on to listeners.
            OnReceivedUpdateFromHardware(
                new RedundancyStatusEventArgs(
                    dspCoreRedundancyRank,
                    index,
                    redundancyStatus
                )
            );
        }

        /// <summary>
        /// This method relays the event to listeners.
        /// </summary>
        private void OnReceivedUpdateFromHardware(RedundancyStatusEventArgs args)
        {
            // The delegate is copied to a local before the null check.
            System.EventHandler<RedundancyStatusEventArgs> EventHandler = ReceivedUpdateFromHardware;
            if (EventHandler != null) EventHandler(this, args);
        }
	}
}
