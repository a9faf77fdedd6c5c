/*
 * Builds the numbered device IO objects for one IO family profile, choosing receive or send
 * objects from the profile's IoStyle and the configured counts. The counts must be set before
 * BuildDeviceIO is called, because if they are left at zero the result is an empty array.
 */
using System;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    ///     A device I\O builder for stage boxes.
    /// </summary>
    internal sealed class MenuItemOptions : DeviceIOBuilder
    {
        #region Instance Fields

        private ushort inputCount;
        private ushort outputCount;

        #endregion

        #region Instance Properties

        public ushort InputCount
        {
            get { return inputCount; }
            set { inputCount = value; }
        }

        public ushort OutputCount
        {
            get { return outputCount; }
            set { outputCount = value; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        ///     Builds the device IO.
        /// </summary>
        /// <param name="ioFamilyProfile">The I\O family profile.</param>
        /// <returns>An array of device IOs.</returns>
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            // Receive yields MemoryEditor objects numbered from 1 to InputCount, and Send yields
            // SolutionOptions objects numbered from 1 to OutputCount, all sharing the profile's
            // slot. For example, an InputCount of 3 gives the numbers 1, 2 and 3.
            switch (ioFamilyProfile.IoStyle)
            {
                case RoutingAssignerArgs.IoStyle.None:
                    throw new ArgumentException();

                case RoutingAssignerArgs.IoStyle.Receive:
                    return Enumerable.Range(1, InputCount).Select(number => new MemoryEditor(ioFamilyProfile.Slot, number)).ToArray<DeviceIO>();

                case RoutingAssignerArgs.IoStyle.Send:
                    return Enumerable.Range(1, OutputCount).Select(number => new SolutionOptions(ioFamilyProfile.Slot, number)).ToArray<DeviceIO>();
            }

            // Reached only for an IoStyle value that the switch does not list.
            throw new ArgumentOutOfRangeException();
        }

        #endregion
    }
}
