/*
 * Builds GPI channels for a slot. Source families get InputCount GpiInputChannel objects and
 * destination families get OutputCount GpiOutputChannel objects, numbered from 1. The counts are
 * plain settable properties, so they must be set before BuildDeviceIO is called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DanteStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal sealed class IndexedDeviceIOBuilder : DeviceIOBuilder
    {
        /// <summary>
        /// Both counts start at zero, so an unset count yields an empty array rather than an
        /// exception.
        /// </summary>
        private ushort inputCount;
        private ushort outputCount;

        public IndexedDeviceIOBuilder()
        {
        }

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

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            switch(ioFamilyProfile.IoStyle)
            {
                case NetworkTypes.RoutingAssignerArgs.IoStyle.None:
                    {
                        throw new ArgumentException();
                    }
                case NetworkTypes.RoutingAssignerArgs.IoStyle.Source:
                    {
                        // Channels are 1-based: with InputCount 3, Range(1, 3) yields 1, 2 and 3,
                        // and each is paired with the profile's slot.
                        return Enumerable.Range(1, InputCount)
                                    .Select(channel => new GpiInputChannel(ioFamilyProfile.Slot, channel))
                                    .ToArray();
                        
                    }
                case NetworkTypes.RoutingAssignerArgs.IoStyle.Destination:
                    {
                        return Enumerable.Range(1, OutputCount)
                                    .Select(channel => new GpiOutputChannel(ioFamilyProfile.Slot, channel))
                                    .ToArray();
                    }
                default:
                    {
                        // Any IoStyle value other than None, Source and Destination ends here.
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }
    }
}
