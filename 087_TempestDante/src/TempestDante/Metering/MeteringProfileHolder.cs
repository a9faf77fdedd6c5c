using PRIRORA.MeterSlotsLib;
using System;
using System.ComponentModel.Composition;

namespace TempestDante.Metering
{
    /// <summary>
    /// Holds the <see cref="MeteringProfile"/> that describes what meters
    /// the plugin needs.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class MeteringProfileHolder
    {
        // Values for the various fields of the profile
        public const Int16 Bundle = 1;
        /// <summary>
        /// Bundle, Channel and SlotCount go straight into the MeteringProfile constructor below.
        /// </summary>
        public const Int16 Channel = 1;
        public const Int32 SlotCount = 512;

        // Boilerplate for subscribing
        [ImportingConstructor]
        private MeteringProfileHolder()
        {
            // Shared MEF creation policy means this runs once per container, so the profile is
            // registered with MeterSlots a single time.
            this.meterValues = MeterSlots.RegisterMetering(profile);
        }
        /// <summary>
        /// Integer16 is the signal format; LatchOverloads is turned on so overload indications are
        /// latched.
        /// </summary>
        private static readonly MeteringProfile profile = new
            MeteringProfile(Bundle,
                            Channel,
                            SlotCount)
            {
                SignalFormat = SignalFormat.Integer16,
                LatchOverloads = true,
            };

        private readonly MeterValuesCache meterValues;
        public MeterValuesCache MeterValues
            => meterValues;
    }
}
