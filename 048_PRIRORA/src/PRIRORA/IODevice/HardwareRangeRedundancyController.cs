using System;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// This is a general component for controlling logic redundancy that can
    ///  be used by any device driver.
    ///  There are various cases of how a device might control redundancy. They
    ///  vary from a single switch to a variety of control signals per redundant
    ///  I/O, which often need to be applied according to a complicated logic.
    ///  This controller handles the case of there being a particular hardware
    ///  interface that takes the desired state of each port in a list of
    ///  redundancy-controlled ports. These might be ports of one card, or from
    ///  multiple cards strung together.
    ///  Some cards have the ports that their primary or secondary need in pairs,
    ///  but the list of inputs may give hardware ports in a different order.
    ///  A PrimarySecondaryPortIndicesPair is used
    ///  by the controller to match primary and secondary ports and do whatever
    ///  needs to be done to take the state of a redundant port and apply it to
    ///  the hardware.
    /// </summary>
    public sealed class HardwareRangeRedundancyController : RedundancyController
    {
        /// <summary>
        /// a Bool mask. It must be applied in its entirety or not at all.
        /// It represents redundancy enabled/disabled state for the number of
        ///  ports in the hardware. It is the organization that the hardware
        ///  wants, and may not be the organization that "makes sense" for the
        ///  network ports.
        /// </summary>
        private bool[] hardwareMask;

        /// <summary>
        /// Manage access to the remembering of the last state.
        /// </summary>
        private readonly object stateLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public HardwareRangeRedundancyController()
        {
        }

        /// <summary>
        /// Called when the hardware redundancy applier has been set.
        /// </summary>
        protected override void HandleObtainedHardwareRedundancyApplier()
        {
            // The base call runs first so that NumSettableStates is already taken from the applier
            // when the mask is sized below.
            base.HandleObtainedHardwareRedundancyApplier();

            // Since we now know how many ports to handle, allocate storage for
            // the hardware mask.

            hardwareMask = new bool[NumSettableStates];
        }

        /// <summary>
        ///<para>This function sets whether a pair of redundant or independent
        ///   ports uses redundancy, for the port's spot in the NumSettableStates
        ///   list.</para>
        ///</summary>
        public bool SetIsRedundancyEnabledPerPortIndex(
            int index,
            bool isRedundancyEnabled)
        {
            // The lock keeps the read of the applier, both mask writes and the hardware apply
            // together, so two callers cannot interleave and push a half-updated mask.
            lock (stateLock)
            {
                // With no applier there is no mask yet, so the request is dropped and false is
                // returned; unlike RedundancyEnabledController, nothing is remembered for later.
                if (HardwareRedundancyApplier == null)
                {
                    return false;
                }

                // The applier maps the logical index to hardware positions, e.g. logical 1 might
                // give primary 2 and secondary 5, which need not be consecutive.
                PrimarySecondaryPortIndicesPair indicesPair =
                    HardwareRedundancyApplier
                    .GetPrimarySecondaryPortIndicesPair(index);

                // If either index is out of range an ArgumentOutOfRangeException leaves here, but
                // a primary already written stays in the mask and is sent with the next successful
                // apply.
                SetPrimaryState(isRedundancyEnabled, indicesPair);
                SetSecondaryState(isRedundancyEnabled, indicesPair);

                // The whole mask is sent each time, carrying the states earlier calls left for the
                // other ports, because the hardware takes it all or nothing.
                ApplyMaskToHardware();

                return true;
            }
        }

        /// <summary>
        /// This method sets the state in the mask for the primary index.
        /// </summary>
        private void SetPrimaryState(bool isRedundancyEnabled, PrimarySecondaryPortIndicesPair indicesPair)
        {
            int primaryIndex = indicesPair.PrimaryIndex;
            if (!IndexSpecifiesValidSettableState(primaryIndex))
            {
                throw new System.ArgumentOutOfRangeException(
                    "indicesPair",
                    "PrimaryIndex variable with value " + primaryIndex +
                    " is out of range."
                );
            }

            // Only this one slot changes; every other slot keeps the value from earlier calls.
            hardwareMask[primaryIndex] = isRedundancyEnabled;
        }

        /// <summary>
        /// This method sets the state in the mask for the secondary index, if
        /// necessary to do so for this hardware.
        /// </summary>
        private void SetSecondaryState(bool isRedundancyEnabled, PrimarySecondaryPortIndicesPair indicesPair)
        {
            // Some redundancy API's just set redundancy in groups. In that case
            // just return because there is no secondary index.
            if (!HardwareRedundancyApplier.SetsRedundancyInPairs)
            {
                // For applier types that group ports, only the primary slot holds the state and
                // SecondaryIndex is ignored.
                return;
            }

            int secondaryIndex = indicesPair.SecondaryIndex;
            if (!IndexSpecifiesValidSettableState(secondaryIndex))
            {
                throw new System.ArgumentOutOfRangeException(
                    "indicesPair",
                    "SecondaryIndex variable with value " + secondaryIndex +
                    " is out of range."
                );
            }

            // For paired hardware both slots get the same value, so a port pair is never left half
            // redundant.
            hardwareMask[secondaryIndex] = isRedundancyEnabled;
        }

        /// <summary>
        /// This method implements the default routine for setting the
        /// redundancy state to hardware.
        /// </summary>
        private void ApplyMaskToHardware()
        {
            // The mask array itself is handed over, not a copy, and later calls keep changing it.
            HardwareRedundancyApplier.ApplyRedundantStatesToHardware(
                hardwareMask
            );
        }
    }
}
