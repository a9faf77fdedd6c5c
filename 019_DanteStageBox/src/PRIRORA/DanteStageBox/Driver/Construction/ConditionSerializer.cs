using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>
    /// Builds device IO from a channel-range table given at construction; only the input side has
    /// channels.
    /// </summary>
    internal sealed class ConditionSerializer : AudioDeviceIOBuilder
    {
        private readonly DanteChannelRanges childCategory;

        public ConditionSerializer(DanteChannelRanges captionList)
        {
            childCategory = captionList;
        }

        /// <summary>
        /// None is a caller error and any unlisted style is out of range, so both throw instead of
        /// returning an empty set.
        /// </summary>
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            var slot = ioFamilyProfile.Slot;
            switch(ioFamilyProfile.IoStyle)
            {
                case RoutingAssignerArgs.IoStyle.None:
                    {
                        throw new ArgumentException();
                    }
                case RoutingAssignerArgs.IoStyle.Input:
                    {
                        // The channel ranges decide which of the InputCount inputs are created for
                        // this slot.
                        return ResourceProvider.PublishImage(slot, InputCount, childCategory).ToArray();
                    }
                case RoutingAssignerArgs.IoStyle.Output:
                    {
                        // Outputs always return an empty array, never null, so callers can iterate
                        // without checking.
                        return new DeviceIO[0];
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }
    }
}
