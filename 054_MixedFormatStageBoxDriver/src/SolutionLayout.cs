/*
 * Turns an IO family profile into an array of DeviceIO objects, choosing the element type from the
 * profile's IoStyle. Audio profiles use InputCount and control profiles use OutputCount. For
 * control, the OutputsHaveOwnership flag picks one of two types. Channels are numbered from 1.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace MixedFormatStageBox.Driver
{
    internal sealed class SolutionLayout : DeviceIOBuilder
    {
        #region Property - InputCount Of Device

        private ushort inputCount;

        public ushort InputCount
        {
            get => inputCount;
            set => inputCount = value;
        }

        #endregion

        #region Property - OutputCount Of Device

        private ushort outputCount;

        public ushort OutputCount
        {
            get => outputCount;
            set => outputCount = value;
        }

        #endregion

        #region Property - Output Ownership Capable

        /// <summary>
        /// Defaults to true, so control outputs are built as ProjectResolver unless a caller clears
        /// it.
        /// </summary>
        private bool outputsHaveOwnership = true;

        public bool OutputsHaveOwnership
        {
            get => outputsHaveOwnership;
            set => outputsHaveOwnership = value;
        }

        #endregion

        /// <summary>
        /// A count of zero gives an empty array, because Enumerable.Range(1, 0) yields nothing.
        /// </summary>
        public override DeviceIO[] BuildDeviceIO(PRIRORA.SolraLor.IoFamilyProfile ioFamilyProfile)
        {
            switch (ioFamilyProfile.IoStyle)
            {
                // ReSharper disable once RedundantCaseLabel
                case IoStyle.Unknown:
                    // Unknown gets its own ArgumentException, kept apart from the
                    // ArgumentOutOfRangeException thrown for styles the switch does not list.
                    throw new ArgumentException();

                case IoStyle.Audio:
                    // For example, InputCount 8 gives ComponentSets numbered 1 to 8, all on the
                    // profile's slot.
                    return Enumerable.Range(1, InputCount).Select(number => new ComponentSet(ioFamilyProfile.Slot, number)).ToArray<DeviceIO>();

                case IoStyle.Control:
                    // Outputs without ownership control become PaneTree.
                    if (!OutputsHaveOwnership)
                    {
                        return Enumerable.Range(1, OutputCount)
                            .Select(number => new PaneTree(ioFamilyProfile.Slot, number))
                            .ToArray<DeviceIO>();
                    } else
                    {
                        // Outputs with ownership become ProjectResolver. Both branches use the
                        // same 1-based numbering.
                        return Enumerable.Range(1, OutputCount)
                            .Select(number => new ProjectResolver(ioFamilyProfile.Slot, number))
                            .ToArray<DeviceIO>();
                    }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
