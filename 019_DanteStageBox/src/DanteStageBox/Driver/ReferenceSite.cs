/*
 * Builds only input channels for a slot, from the base InputCount and the channel ranges given at
 * construction. An output request always yields an empty array, whatever OutputCount is.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Linq;

namespace DanteStageBox.Driver
{
    internal sealed class ReferenceSite : AudioDeviceIOBuilder
    {
        /// <summary>
        /// Stored as given, with no null check, and passed on to every input allocation.
        /// </summary>
        private readonly DanteChannelRanges channelRanges;

        public ReferenceSite(DanteChannelRanges channelRanges) => this.channelRanges = channelRanges;

        /// <summary>
        /// An Unspecified style throws ArgumentException, and any value outside the three listed
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            Slot slot = ioFamilyProfile.Slot;

            switch (ioFamilyProfile.IoStyle)
            {
                case IoStyle.Unspecified:
                    throw new ArgumentException();

                case IoStyle.Inputs:
                    return BuilderType.AllocateDirectory(slot, base.InputCount, channelRanges).ToArray<DeviceIO>();

                case IoStyle.Outputs:
                    return new DeviceIO[0];

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
