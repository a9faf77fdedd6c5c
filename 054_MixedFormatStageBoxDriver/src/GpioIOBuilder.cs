using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace MixedFormatStageBox.Driver
{

    internal sealed class GpioIOBuilder : DeviceIOBuilder
	{

        private ushort inputCount;
        private ushort outputCount;
        /// <summary>
        /// Defaults to true, so outputs are built as GpioOutputDriver unless this is turned off.
        /// </summary>
        private bool outputsHaveOwnership = true;

        public GpioIOBuilder() { }



        public ushort InputCount
        {
            get => inputCount;
            set => inputCount = value;
        }

        public ushort OutputCount { 
            get => outputCount; 
            set => outputCount = value; 
        }



        public bool OutputsHaveOwnership { 
            get => outputsHaveOwnership;
            set => outputsHaveOwnership = value;
        }

        /// <summary>
        /// Returns one object per I/O, numbered from 1, and a count of zero gives an empty array.
        /// </summary>
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile) {

            switch (ioFamilyProfile.IoStyle) {

                case IoStyle.None:
                    // None is rejected, and any style not listed below throws out of range.
                    throw new ArgumentException();

                case IoStyle.Source:
                    // The GPI count comes from InputCount.
                    return Enumerable.Range(1, inputCount)
                        .Select(number => new GpioInputDriver(ioFamilyProfile.Slot, number))
                        .ToArray<DeviceIO>();

                case IoStyle.Destination:

                    // Outputs become GpioOutputWithoutOwnershipDriver only when ownership is switched off. Both
                    // branches use OutputCount.
                    if (!OutputsHaveOwnership)
                        return Enumerable.Range(1, outputCount)
                            .Select(number => new GpioOutputWithoutOwnershipDriver(ioFamilyProfile.Slot, number))
                            .ToArray<DeviceIO>();

                    return Enumerable.Range(1, outputCount)
                        .Select(number => new GpioOutputDriver(ioFamilyProfile.Slot, number))
                        .ToArray<DeviceIO>();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
	}
}
