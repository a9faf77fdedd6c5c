using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;

namespace PRIRORA.IODevice
{
    /// <summary>
    ///<para>
    /// This is a general case component for controlling logic redundancy
    ///  that can be used by any hardware device driver.
    ///  It is for the case that redundancy is simply on or off for all
    ///  settable states of the hardware.</para>
    ///</summary>
    public sealed class RedundancyEnabledController : RedundancyController
    {
        /// <summary>
        /// Debug Message Trace Source.
        /// </summary>
        private static readonly SeverityTraceSource
            traceSource = new SeverityTraceSource("RedundancyEnabledController");

        /// <summary>
        /// This holds a value if it comes while my SetIsRedundancyEnabled
        /// method sees the hardware redundancy applier is null;
        /// or else it's null. 
        /// </summary>
        private Nullable<bool> pendingIsRedundancyEnabled;

        /// <summary>
        /// Manage access to the remembering of the last state.
        /// </summary>
        private readonly object stateLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public RedundancyEnabledController()
        {
        }

        /// <summary>
        /// Called when the hardware redundancy applier has been set.
        /// </summary>
        protected override void HandleObtainedHardwareRedundancyApplier()
        {
            // The base call runs first so that NumSettableStates is set before the state vector is
            // built.
            base.HandleObtainedHardwareRedundancyApplier();

            // If SetIsRedundancyEnabled was called before the client
            // had a chance to set the HardwareRedundancyApplier, do it now.
            lock (stateLock)
            {
                if (pendingIsRedundancyEnabled.HasValue)
                {
                    // The pending value is applied under stateLock, so a SetIsRedundancyEnabled call
                    // running at the same time cannot race with it.
                    ApplyState(pendingIsRedundancyEnabled.Value, HardwareRedundancyApplier);
                    // Cleared so the remembered state is applied only once, even if the applier is set
                    // again.
                    pendingIsRedundancyEnabled = null;
                }
            }
        }

        /// <summary>
        ///<para>
        ///   This function sets whether this driver uses redundancy or not.
        ///   Returns false if the state has been remembered to be applied once
        ///   the hardware redundancy applier is set.
        ///</para>
        ///</summary>
        public bool SetIsRedundancyEnabled(bool isRedundancyEnabled)
        {
            // The lock makes remembering the pending value and checking the applier one step for
            // callers of this method.
            lock (stateLock)
            {
                IAppliesRedundancyToHardware redundancyApplier =
                    HardwareRedundancyApplier;
                if (redundancyApplier == null)
                {
                    // Only the latest value is kept; earlier pending values are overwritten.
                    pendingIsRedundancyEnabled = isRedundancyEnabled;
                    return false;
                }

                // Every settable state gets the same value, e.g. 4 states and true give true,
                // true, true, true.
                ApplyState(isRedundancyEnabled, redundancyApplier);
                return true;
            }
        }

        /// <summary>
        /// Build a vector containing a redundancy enabled flag per item.
        /// </summary>
        private bool[] BuildStateVector(bool isRedundancyEnabled)
        {
            // With a count of zero an empty array is sent.
            return Enumerable
            .Range(0, NumSettableStates)
            .Select( candidate => isRedundancyEnabled )
            .ToArray();
        }

        /// <summary>
        /// Logs the state, then sends a fresh array to the hardware.
        /// </summary>
        private void ApplyState(bool isRedundancyEnabled, IAppliesRedundancyToHardware redundancyApplier)
        {
            traceSource.TraceInformation(
                "Set state to hardware - is redundancy enabled: {0}",
                isRedundancyEnabled
            );

            redundancyApplier.ApplyRedundantStatesToHardware(
                BuildStateVector(isRedundancyEnabled)
            );
        }
    }
}
