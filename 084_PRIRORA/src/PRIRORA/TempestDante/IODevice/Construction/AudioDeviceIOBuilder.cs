/*
 * Turns an I/O family profile into an array of channel objects. Source profiles get input channels
 * and Destination profiles get output channels, while subclasses decide how each range is made.
 * The non-generic base only carries the InputCount and OutputCount settings that some subclasses
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public abstract class AudioDeviceIOBuilder : DeviceIOBuilder
    {
        public ushort InputCount { get; set; }
        public ushort OutputCount { get; set; }
    }
    
    public abstract class AudioDeviceIOBuilder<TInputChannel, TOutputChannel> : AudioDeviceIOBuilder
        where TInputChannel : DanteDeviceIO
        where TOutputChannel : DanteDeviceIO
    {
        protected abstract IEnumerable<TInputChannel> BuildInputChannels(Slot slot);
        protected abstract IEnumerable<TOutputChannel> BuildOutputChannels(Slot slot);

        /// <summary>
        /// ToArray gives a TInputChannel[] or TOutputChannel[] returned through array covariance,
        /// so storing any other DeviceIO into the result throws ArrayTypeMismatchException.
        /// </summary>
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            var slot = ioFamilyProfile.Slot;
            switch (ioFamilyProfile.IoStyle)
            {
                // None is rejected outright, and any value outside the named cases gets
                // ArgumentOutOfRangeException.
                case IoStyle.None:
                    throw new ArgumentException();
                case IoStyle.Source:
                    return BuildInputChannels(slot).ToArray();
                case IoStyle.Destination:
                    return BuildOutputChannels(slot).ToArray();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
