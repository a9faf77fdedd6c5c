/*
 * Builds numbered IO entries for a slot. The primary style yields one OptionsSite per input and
 * the secondary style one CommandDictionary per output, using counts that must be set beforehand
 * through InputCount and OutputCount.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using System.Linq;
    using IODevice;
    using SolraLor;
    using SolraLor.Domains;
    using NetworkTypes.RoutingAssignerArgs;

    internal sealed class IndexedDeviceIOBuilder : DeviceIOBuilder
    {

        /// <summary>
        /// Both counts stay at zero until set, so building before setting them yields empty arrays.
        /// </summary>
        private ushort inputCount;
        public ushort InputCount
        {
            get { return this.inputCount; }
            set { this.inputCount = value; }
        }

        private ushort outputCount;
        public ushort OutputCount
        {
            get { return this.outputCount; }
            set { this.outputCount = value; }
        }

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            switch (ioFamilyProfile.IoStyle)
            {
                case IoStyle.Default:
                {
                    throw new ArgumentException();
                }
                case IoStyle.Primary:
                {
                    // Indices start at 1. With InputCount 3, Range(1, 3) gives 1, 2, 3 and three
                    // entries for the same slot. The ushort count widens to int, so it is never
                    // negative, and a count of 0 gives an empty array.
                    return Enumerable.Range(1, this.InputCount).Select(index => new OptionsSite(ioFamilyProfile.Slot, index)).ToArray();
                }
                case IoStyle.Secondary:
                {
                    return Enumerable.Range(1, this.OutputCount).Select(index => new CommandDictionary(ioFamilyProfile.Slot, index)).ToArray();
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
