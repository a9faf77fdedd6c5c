/*
 * Builds a device's inputs or outputs as a contiguous run numbered from 1, each carrying the same
 * number of components, also numbered from 1. Slot and IO style come from the family profile
 * passed to BuildDeviceIO. Signal type and summing count come from this builder and are shared by
 * every IO and component. Optional labellers supply titles and short labels; without them the
 * number itself is used.
 */
namespace PRIRORA.IODevice
{
    using System;
    using System.Globalization;
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    public sealed class ContiguousDeviceIOBuilder : DeviceIOBuilder
    {
        private readonly ushort ioCount;
        private readonly Signals ioSignalType;
        private readonly ushort componentsPerIO;
        private readonly ILabelsComponents labelsComponents;
        private readonly ILabelsDeviceIO labelsDeviceIO;

        public const uint DefaultSummingCount = 1;
        /// <summary>
        /// Read at build time, so a change made before BuildDeviceIO applies to every IO and
        /// component it creates.
        /// </summary>
        private uint summingCount = DefaultSummingCount;

        public ContiguousDeviceIOBuilder(
            ushort ioCount, Signals ioSignalType, ushort componentsPerIO,
            ILabelsComponents labelsComponents = null, ILabelsDeviceIO labelsDeviceIO = null)
        {
            this.ioCount = ioCount;
            this.ioSignalType = ioSignalType;
            this.componentsPerIO = componentsPerIO;
            this.labelsComponents = labelsComponents;
            this.labelsDeviceIO = labelsDeviceIO;
        }

        public uint SummingCount
        {
            get => summingCount;
            set => summingCount = value;
        }

        /// <summary>
        /// Example: ioCount 2 and componentsPerIO 3 with no labellers give IOs titled "1" and "2",
        /// each with components "1", "2" and "3". An ioCount of 0 gives an empty array.
        /// </summary>
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            return Enumerable.ToArray(
                Enumerable.Select(Enumerable.Range(1, this.ioCount),
                    index => new Io(ioFamilyProfile.Slot, (ushort) index, ioFamilyProfile.IoStyle,
                        this.labelsDeviceIO != null
                            ? this.labelsDeviceIO.GetTitle(index)
                            : index.ToString(CultureInfo.InvariantCulture), this.ioSignalType, this.SummingCount))
                    .Select(io => new DeviceIO(io, this.BuildComponents(io))));
        }

        /// <summary>
        /// The (ushort) casts cannot overflow here, since indexes run only up to a count that is
        /// itself a ushort.
        /// </summary>
        private Component[] BuildComponents(Io io)
        {
            return Enumerable.ToArray(
                Enumerable.Select(Enumerable.Range(1, this.componentsPerIO),
                    index => new Component(io, (ushort) index,
                        this.labelsComponents != null
                            ? this.labelsComponents.GetShortLabel(index)
                            : index.ToString(CultureInfo.InvariantCulture), this.ioSignalType,
                        this.SummingCount)));
        }
    }
}
