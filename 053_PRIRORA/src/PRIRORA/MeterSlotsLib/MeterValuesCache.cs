using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// This is a cache of slot contents 
    /// </summary>
    public class MeterValuesCache
    {
        static readonly SeverityTraceSource Log = new SeverityTraceSource("MeterValuesCache");

        private readonly MeteringProfile meteringProfile;
        private readonly global::MeterSlots.MeterSlotValues[,] meterSlots;
        
        /// <summary>
        /// Create a meter slot cache.
        /// </summary>
        /// <param name="meteringProfile">Metering properties defining number of slots, etc.</param>
        public MeterValuesCache(MeteringProfile meteringProfile)
        {
            this.meteringProfile = meteringProfile;

            // One factory is taken from the profile and called once per cell, so every slot has
            // its own object and no two cells share state.
            var factory = meteringProfile.DecideRefreshMethod();

            // First index is the meter type, second the slot; every access below checks both
            // against the profile before indexing.
            meterSlots = new global::MeterSlots.MeterSlotValues[meteringProfile.MaxTypes,meteringProfile.MaxSlots];
            for (int m = 0; m < meteringProfile.MaxTypes; m++)
            {
                for (int n = 0; n < meteringProfile.MaxSlots; n++)
                {
                    // All cells are filled here, so later reads never meet a null slot as long as
                    // the indices are in range.
                    meterSlots[m, n] = factory();
                }
            }
        }

        /// <summary>
        /// Metering properties defining number of slots, etc.
        /// </summary>
        public MeteringProfile MeteringProfile { get { return meteringProfile; } }

        /// <summary>
        /// Reset all the meters, this may or may not reset the cursor depending on implementation.
        /// </summary>
        public void Reset()
        {
            for (var m = 0; m < meteringProfile.MaxTypes; m++)
            {
                for (var n = 0; n < meteringProfile.MaxSlots; n++)
                    meterSlots[m, n].Clear();
            }
        }

        /// <summary>
        /// Gets raw value (peak or RMS) of a signal meter.
        /// </summary>
        /// <param name="meterEntry">Meter specification</param>
        /// <returns>Meter raw value</returns>
        public double GetRawMeterValue(MeterEntry meterEntry)
        {
            // The range check comes before indexing so a bad entry is logged instead of throwing
            // IndexOutOfRangeException.
            if (meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                return meterSlots[meterEntry.MeterType, meterEntry.MeterNum].SlotVal;
            }

            Log.TraceEvent(TraceEventType.Error, 0, "GetRawMeterValue({0}): meter specification is out of range.", meterEntry);
            
            // Out of range returns 0, indistinguishable from a real zero level except through the
            // log.
            return 0d;
        }
        
        /// <summary>
        /// Returns a pair - the raw value and the peak value
        /// </summary>
        /// <param name="meterEntry">Meter specification</param>
        /// <returns>Meter raw and peak value as two element array </returns>
        public double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            if (meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                var v = meterSlots[meterEntry.MeterType, meterEntry.MeterNum];
                return new[] { v.SlotVal, v.PeakHoldVal };
            }

            Log.TraceEvent(TraceEventType.Error, 0, "GetRawAndPeakMeterValue({0}): meter specification is out of range.", meterEntry);
            // An out-of-range request yields {0, 0}, the same as a real silent slot; the error log
            // line is the only way to tell them apart.
            return new double[2];
        }

        /// <summary>
        /// Immutable snapshot of one slot taken at read time; later updates to the slot do not
        /// change a copy already returned.
        /// </summary>
        public struct MeterSlotContents
        {
            public MeterSlotContents(double level, double peak, bool isOverload)
            {
                this.level = level;
                this.peak = peak;
                this.isOverload = isOverload;
            }

            private readonly  double level;
            private readonly  double peak;
            private readonly  bool isOverload;

            /// <summary>
            /// Current level in meter.
            /// </summary>
            public double Level { get { return level; } }

            /// <summary>
            /// Peak value in meter.
            /// </summary>
            public double Peak { get { return peak; } }

            /// <summary>
            /// True if meter is overloaded.
            /// </summary>
            public bool IsOverload { get { return isOverload; } }
        }
        
        /// <summary>
        /// Returns raw and peak value in a structure with an IsOverload indication.
        /// Overload latching is taken into the accout.
        /// </summary>
        /// <param name="meterEntry">Meter specification</param>
        /// <returns>Meter level, peak value, and overload indication. If null, then the entry was outside of the slot cache.</returns>
        public MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            if (meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                var v = meterSlots[meterEntry.MeterType, meterEntry.MeterNum];
                return new MeterSlotContents(v.SlotVal, v.PeakHoldVal, v.Overload);
            }

            // The message names GetRawAndPeakMeterValue, so an out-of-range log line from this
            // method reads like one from that method.
            Log.TraceEvent(TraceEventType.Error, 0, "GetRawAndPeakMeterValue({0}): meter specification is out of range.", meterEntry);
            // Null is the only out-of-range signal here, so callers must check HasValue before
            // reading Level, Peak or IsOverload.
            return null;
        }
        
        
        /// <summary>
        /// Get latched overload for the slot pair 
        /// </summary>
        /// <param name="meterEntry">The meter pair</param>
        /// <returns>True if overload is latched.</returns>
        public bool GetMeterOverload(MeterEntry meterEntry)
        {
            if (meteringProfile.MeterSpecificationIsInRange(meterEntry))
            {
                return meterSlots[meterEntry.MeterType, meterEntry.MeterNum].Overload;
            }

            // An out-of-range slot reads as not overloaded.
            Log.TraceEvent(TraceEventType.Error, 0, "GetMeterOverload({0}): meter specification is out of range.", meterEntry);            return false;
        }

        /// <summary>
        /// Reset a latched overload for a particular meter pair / slot range
        /// </summary>
        /// <param name="meterType">Type of meter to update</param>
        /// <param name="slot">Slot in meter to update</param>
        /// <returns>True if overload meter has been reset; false if meter is not configured to latch overloads, or slot is out of range.</returns>
        public bool ResetLatchedOverload(short meterType, int slot)
        {
            // Out-of-range is checked before the latching setting, so a bad slot is logged even
            // when latching is off.
            if (!meteringProfile.MeterSpecificationIsInRange(meterType, slot))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "ResetLatchedOverload({0}, {1}): slot specification is out of range.", meterType, slot);
                return false;
            }

            // With latching off, overloads already follow each UpdateMeter call, so there is
            // nothing to reset and false is returned.
            if (!meteringProfile.LatchOverloads)
            {
                return false;
            }

            // Only this slot is cleared; the same slot number under other meter types keeps its
            // flag.
            meterSlots[meterType, slot].Overload = false;

            return true;
        }

        /// <summary>
        /// Update a meter based on index and slot (raw value).
        /// </summary>
        /// <param name="meterType">Array index in meter slot cache</param>
        /// <param name="slot">Slot in meter to update</param>
        /// <param name="value">Meter value to save in raw format</param>
        /// <param name="overload">True if meter is overloaded</param>
        public void UpdateMeter(short meterType, int slot, double value, bool overload)
        {
            // Out-of-range updates are dropped after logging; no exception reaches the caller.
            if (meteringProfile.MeterSpecificationIsInRange(meterType, slot))
            {
                var it = meterSlots[meterType, slot];
                it.SlotVal = value;

                // A false overload clears the flag only when not latching; with latching on, an
                // earlier true stays set until ResetLatchedOverload clears it.
                if (overload)
                {
                    it.Overload = true;
                }
                else
                {
                    // Reset if not latching
                    if (!meteringProfile.LatchOverloads)
                    {
                        it.Overload = false;
                    }
                }
                // The Overload bit is marked as manually updated even when the flag was left
                // unchanged, so a latched state counts as set by this call too.
                it.ManuallyUpdatedFields |= ManuallyUpdatedFields.Overload;
            }
            else
            {
                Log.TraceEvent(TraceEventType.Error, 0, "UpdateMeter({0}, {1}, {2}, {3}): slot specification is out of range", meterType, slot, value, overload);
            }
        }

        /// <summary>
        /// Update a meter based on index and slot (raw value).
        /// </summary>
        /// <param name="meterType">Array index in meter slot cache</param>
        /// <param name="slot">Slot in meter to update</param>
        /// <param name="value">Meter value to save in raw format</param>
        /// <param name="peak">Peak hold level for meter</param>
        /// <param name="overload">True if meter is overloaded</param>
        public void UpdateFullMeter(short meterType, int slot, double value, double peak, bool overload)
        {
            if (meteringProfile.MeterSpecificationIsInRange(meterType, slot))
            {
                var it = meterSlots[meterType, slot];
                it.SlotVal = value;
                it.PeakHoldVal = peak;
                // Unlike UpdateMeter, the overload flag is written as given, so a false here
                // clears a latched overload whatever LatchOverloads says.
                it.Overload = overload;
                // Marks both peak and overload as set by hand; the level is written without its
                // SlotVal bit, the same as in UpdateMeter and SetMeterValue.
                it.ManuallyUpdatedFields |= ManuallyUpdatedFields.PeakHoldVal | ManuallyUpdatedFields.Overload;
            }
            else
            {
                // The log text misspells the method name as UpdatFullMeter and leaves out the peak
                // argument.
                Log.TraceEvent(TraceEventType.Error, 0, "UpdatFullMeter({0}, {1}, {2}, {3}): slot specification is out of range", meterType, slot, value, overload);
            }
        }

        /// <summary>
        /// Update a meter.
        /// </summary>
        /// <param name="meterType">Array index in meter slot cache</param>
        /// <param name="slot">Slot in meter to update</param>
        /// <param name="value">Meter value to save in raw format</param>
        public void SetMeterValue(short meterType, int slot, double value)
        {
            if (meteringProfile.MeterSpecificationIsInRange(meterType, slot))
            {
                // Only the level is written: peak, overload and the manually updated bits keep
                // their previous values.
                meterSlots[meterType, slot].SlotVal = value;
            }
            else
            {
                Log.TraceEvent(TraceEventType.Error, 0, "SetMeterValue({0}, {1}, {2}): slot specification is out of range.", meterType,  slot, value);
            }
        }

    }

    public interface IMeteredGateTrafficLightLevel
    {

        /// <summary>
        /// Gets / Sets a level meter.
        /// </summary>
        /// <returns>Returns a level meter.</returns>
        /// <remarks>
        /// If the LevelMeter is set to an invalid value, an error will be
        /// signaled.
        /// </remarks>
        PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        /// <summary>
        /// Meter or track is turned off via DSP.
        /// When the actual decision is to make the LED chain blank, the logic will need to 
        /// trace the source of the global disable (and not do it if the reason was due to 
        /// track bypass, for example).
        /// </summary>
        bool MeterOffViaDsp { get; }

        /// <summary>
        /// LED intensity to use for closed state.
        /// </summary>
        double ClosedLedIntensity { get; }

        /// <summary>
        /// LED intensity to use for transition state.
        /// </summary>
        double TransitionLedIntensity { get; }

        /// <summary>
        /// LED intensity to use for open state.
        /// </summary>
        double OpenLedIntensity { get; }

        /// <summary>
        /// Refresh the light if a new value has been delivered to the p-code vars
        /// </summary>
        void Refresh();

        /// <summary>
        /// Reset light to default values and optionally reset cursor.
        /// </summary>
        void Reset();

    }

    /// <summary>
    /// Values are fixed explicitly at 0 and 1.
    /// </summary>
    public enum GateTrafficLightMeterStyle {
        Drawmer = 0,
        CSeries = 1
    }

    /// <summary>
    /// The different fields in a structure that gets manually updated.
    /// </summary>
    [Flags]
    public enum ManuallyUpdatedFields
    {
        /// <summary>
        /// Nothing updated.
        /// </summary>
        None = 0, 

        /// <summary>
        /// Slot or level value updated.
        /// </summary>
        SlotVal = 0x1,

        /// <summary>
        /// Peak value updated.
        /// </summary>
        PeakHoldVal = 0x2,

        /// <summary>
        /// Overload indication udpated.
        /// </summary>
        Overload= 0x4
    }


    /// <summary>
    /// This is the different meter display variants that can be selected.
    /// Many of these meters look identical or equivalent, but phsyically they are not. 
    /// Instead the decoding of meter signals have slightly different algorithms. Eg.
    /// there can be special meters for BBC, split meters etc.
    /// </summary>
    public enum MeterDisplayType
    {
        // N.B. Don't change this unless you're prepared to sort all data files.

        /// <summary>
        /// Small signal meter, linear.
        /// </summary>
        SignalSmall = 0,
        /// <summary>
        /// Large signal meter, linear.
        /// </summary>
        SignalLarge = 1,
        /// <summary>
        /// Single carrier overview signal meter, linear.
        /// </summary>
        SignalOverview = 2,
        /// <summary>
        /// Single carrier overloadable signal meter, linear.
        /// </summary>
        SignalOverloadable = 3,
        /// <summary>
        /// Small gain reduction meter.
        /// </summary>
        CompressorSmall = 4,
        /// <summary>
        /// Large gain reduction meter.
        /// </summary>
        CompressorLarge = 5,
        /// <summary>
        /// Dual direction needle-like meter.
        /// </summary>
        BiDirectional = 6,
        /// <summary>
        /// Loudness meter.
        /// </summary>
        Spl = 7,
        /// <summary>
        /// Loudness meter, fullscale.
        /// </summary>
        SplFs = 8,
        /// <summary>
        /// AutoGain slot
        /// </summary>
        AutoGain = 9,

        /// <summary>
        /// Phase scope signal meter.
        /// </summary>
        PhaseScopeSignal = 10,
        /// <summary>
        /// It is a peak programme meter or VU meter.
        /// </summary>
        BroadcastSignal = 11,

        /// <summary>
        /// A meter intended for use as a progress bar.
        /// </summary>
        BlitsProgressBar = 12,

        /// <summary>
        /// Signal meter used for automix.
        /// </summary>
        PathAutoMix = 13,

        /// <summary>
        /// Small range compressor display with the resolution of the broadcast signal meter.
        /// </summary>
        CompressorSmallRangeWithBroadcastSignalResolution = 14,


        /// <summary>
        /// Track loudness meter for 9-carrier loudness-plus meters.
        /// </summary>
        LoudnessPlus9,


        /// <summary>
        /// Track loudness meter for loudness-plus meters with extended range.
        /// </summary>
        LoudnessPlus18,


        /// <summary>
        /// True peak meter.
        /// </summary>
        TruePeak,

        /// <summary>
        /// BBC peak programme meter.
        /// </summary>
        BbcPpm,

        /// <summary>
        /// Bus compressor output meter.
        /// </summary>
        BusComp,


        /// <summary>
        /// The generic gain reduction needle meter.
        /// </summary>
        GenericGainReductionNeedle
    }

    /// <summary>
    /// There are different formats in which a meter can be displayed, and all of this is configurable.
    /// </summary>
    public enum SignalFormat  // A signal level decoding algorithm.
    {
        // N.B. Don't change this unless you're prepared to sort all unit file saves.

        /// <summary>
        /// Ordinary linear meter format (0..100), for example GR meter.
        /// </summary>
        Linear = 0,
        /// <summary>
        /// A logarithmic dB mapping for the signal meters.
        /// </summary>
        Logarithmic = 1,

        /// <summary>
        /// Value 2 is set explicitly; keep existing numbers stable because saved files store them.
        /// </summary>
        NumberOfLitSegments = 2
    }

}
