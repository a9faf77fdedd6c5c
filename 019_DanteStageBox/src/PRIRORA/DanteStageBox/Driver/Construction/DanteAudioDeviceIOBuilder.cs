/*
 * Builds the device IO for one slot from an IoFamilyProfile. Source families become compensated
 * audio input channels that use the ranges given at construction, destination families get no
 * channels, and any other style is rejected with an exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DanteStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal sealed class DanteAudioDeviceIOBuilder : AudioDeviceIOBuilder
    {
        /// <summary>
        /// Stored at construction and passed to every CreateChannels call for source families.
        /// </summary>
        private readonly DanteChannelRanges channelRanges;

        public DanteAudioDeviceIOBuilder(DanteChannelRanges channelRanges)
        {
            this.channelRanges = channelRanges;
        }

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            var slot = ioFamilyProfile.Slot;
            switch(ioFamilyProfile.IoStyle)
            {
                case NetworkTypes.RoutingAssignerArgs.IoStyle.None:
                    {
                        throw new ArgumentException();
                    }
                case NetworkTypes.RoutingAssignerArgs.IoStyle.Source:
                    {
                        // InputCount comes from the AudioDeviceIOBuilder base, and the channel
                        // sequence is turned into the array that the override must return.
                        return CompensatedAudioInputChannel.CreateChannels(slot, InputCount, channelRanges).ToArray();
                    }
                case NetworkTypes.RoutingAssignerArgs.IoStyle.Destination:
                    {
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
