using System;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Real-valued setting exposed as a linear, unlinked knob with console storage and no grouping.
    /// </summary>
    public class MeterSettingRealGenericFunction : RealGenericFunction
    {
        public MeterSettingRealGenericFunction(string name, int regular, AssignerRegularity regularity,
            int index, double initVal, double min, double max, string[] legends)
            : base(new RealValueEventArgs(initVal), min, max, double.NaN, double.NaN, false)
        {
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.DisplayAsMeterBallisticSetting,
                    legends, this, false, ScaleType.Linear, double.NaN, double.NaN, 1.0,
                    DisplayUnits.DisplayUnitsUnknown, KnobGenericAssignerFunction.LinkBehaviour.Auto,
                    false, false),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Nothing is pushed here because the MeterSettings property setters and change handlers
        /// apply the value themselves.
        /// </summary>
        protected override void UpdateHardware()
        {
            // leave blank: we update the linked function in the Set
        }
    }

    /// <summary>
    /// Metering settings: update period and attack/release rates.
    /// </summary>
    public class MeterSettings : Singleton<MeterSettings>
    {
        
        #region Constants and readonly fields

        /// <summary>
        /// False to use event timer for output.
        /// Timer was superseded by SynchronisedMeterUpdateTimer to work around problems.
        /// NB at least one part of the telecomms thread must use the timer method, so that
        /// the unsubscription round-trip with the main process occurs in a timely fashion
        /// to allow the shutdown of its Alive timer.  The telecomms thread itself also
        /// uses the metering subsystem so can't be unsubscribed before the round-trip occurs.
        /// </summary>
        public const bool TimerMeters = true;
        
        /// <summary>
        /// Position in hold duration that will cause hold to switch to infinite.
        /// </summary>
        public const int PeakHoldInfinity = 11;
        
        /// <summary>
        /// Position in overload duration that will cause hold to switch to infinite.
        /// </summary>
        public const int OverLoadInfinity = 61;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double FpMeterUpdateMs = 40;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double NeedleMeterUpdateMs = 8;
        
        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double MdMeterUpdateMs = 10;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double OverviewMeterUpdateMs = 40;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double SsMeterUpdateMs = 40;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double CsMeterUpdateMs = 10;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double FftUpdateMs = 40;
        
        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double PhaseScopeUpdateMs = 40;

        /// <summary>
        /// Meter update interval measured in ms.
        /// </summary>
        public const double TextMeterUpdateMs = 100;
        
        
        /// <summary>
        /// Update interval in ms for live tablet meters.
        /// </summary>
        public const double LiveTabletMeterUpdateMs = 40;

        /// <summary>
        /// RangeEq minimum and maximum ballistics settings.
        /// </summary>
        public const double AttackRateMinInstant = 0;
        /// <summary>
        /// Lowest attack rate offered unless the instant-attack option lowers it to zero.
        /// </summary>
        public const double AttackRateMinDefault = 1;
        public const double AttackRateMax = 100;
        public const double AttackRateInit = 10;

        /// <summary>
        /// Fixed overview attack delta from the initial rate, unaffected by later AttackRate
        /// changes: 20000 / 10 = 2000.
        /// </summary>
        public static readonly double OverviewAttackDelta = RateToDelta(AttackRateInit, true);

        /// <summary>
        /// Range EQ minimum and maximum ballistic timings settings.
        /// </summary>
        public const double ReleaseRateMin = 100;
        public const double ReleaseRateMax = 1000;
        public const double ReleaseRateInit = 500;

        /// <summary>
        /// Fixed overview release delta from the initial rate: -20000 / 500 = -40.
        /// </summary>
        public static readonly double OverviewReleaseDelta = RateToDelta(ReleaseRateInit, false);
        
        /// <summary>
        /// Hold durations are in seconds; anything above the maximum becomes the matching infinity
        /// position.
        /// </summary>
        public const double PeakHoldDurationMin = 0;
        public const double PeakHoldDurationMax = 10;
        public const double PeakHoldDurationInit = 1;
        
        public const double OverloadHoldDurationMin = 0;
        public const double OverloadHoldDurationMax = 60;
        public const double OverloadHoldDurationInit = 5;

        #endregion

        private FunctionViewerControl attackRateFunction;
        private FunctionViewerControl releaseRateFunction;
        private FunctionViewerControl peakHoldFunction;
        private FunctionViewerControl overloadRateFunction;

        private MeterSettingRealGenericFunction attackRateControl;
        private MeterSettingRealGenericFunction releaseRateControl;
        private MeterSettingRealGenericFunction peakHoldControl;
        private MeterSettingRealGenericFunction overloadRateControl;

        /// <summary>
        /// Full scale meter timing, control room-wide setting
        /// </summary>
        private static double meterUpdateMs = FpMeterUpdateMs;
        
        /// <summary>
        /// Full scale meter timing, control room-wide setting
        /// </summary>
        public static double MeterUpdateMs
        {
            get { return meterUpdateMs; }
            set
            {
                meterUpdateMs = value;
            }
        }
        
        /// <summary>
        /// How long the meters (normal) should have a peak hold for
        /// </summary>
        private double peakHoldDurationSeconds = PeakHoldDurationInit;

        public double PeakHoldDuration
        {
            get { return peakHoldDurationSeconds; }
            set
            {
                // A value past the range maps to 11, which the meter slots read as an endless
                // hold; 10 itself stays finite.
                if (value > PeakHoldDurationMax)
                {
                    // use infinity value
                    value = PeakHoldInfinity;
                }
                peakHoldDurationSeconds = value;
                // Pushes the stored value to the knob when it exists; before
                // CreateAssignerFunctions runs the control is null and only the field changes.
                peakHoldControl?.SetValue(new RealValueEventArgs(peakHoldDurationSeconds), false);
            }
        }

        private void OnPeakHoldChanged(object sender, EventArgs e)
        {
            // Network updates write the field directly, so the infinity mapping of the setter does
            // not apply to them.
            if (peakHoldFunction.Value is RealValueEventArgs ra)
            {
                peakHoldDurationSeconds = ra.RealValue;
            }
        }
        
        /// <summary>
        /// How long the meters (special) should have a peak hold for
        /// </summary>
        private double overloadHoldDurationSeconds = OverloadHoldDurationInit;

        public double OverloadHoldDuration
        {
            get { return overloadHoldDurationSeconds; }
            set
            {
                // A value past 60 becomes 61, read by the meter slots as an endless overload hold.
                if (value > OverloadHoldDurationMax)
                {
                    // use infinity value
                    value = OverLoadInfinity;
                }
                overloadHoldDurationSeconds = value;
                overloadRateControl?.SetValue(new RealValueEventArgs(overloadHoldDurationSeconds), false);
            }
        }


        /// <summary>
        /// Reacts to the overload hold knob changing over the network.
        /// </summary>
        private void OnOverloadHoldDurationChanged(object sender, EventArgs e)
        {
            if (overloadRateFunction.Value is RealValueEventArgs ra)
            {
                overloadHoldDurationSeconds = ra.RealValue;
            }
        }
        
        /// <summary>
        /// How fast the meters should go up.
        /// </summary>
        private int attackRateMs = (int)AttackRateInit;

        /// <summary>
        /// How fast the meters should go up.
        /// </summary>
        public int AttackRate
        {
            get { return attackRateMs; }
            set
            {
                attackRateMs = value;
                attackRateControl?.SetValue(new RealValueEventArgs(attackRateMs), false);
                // The delta is recalculated on every set so AttackDelta always follows AttackRate.
                attackDelta = RateToDelta(attackRateMs, true);
            }
        }

        private void OnAttackRateChanged(object sender, EventArgs e)
        {
            if (attackRateFunction.Value is RealValueEventArgs ra)
            {
                // Rate and delta are updated together here as well; the knob is not written back,
                // which avoids echoing the value it just sent.
                attackRateMs = ra.RealValueAsInt;
                attackDelta = RateToDelta(attackRateMs, true);
            }
        }

        private double attackDelta = RateToDelta(AttackRateInit, true);

        /// <summary>
        /// I don't own <see cref="AttackRate"/> because the attack rate calculation requires a maths delta.
        /// </summary>
        public double AttackDelta => attackDelta;

        /// <summary>
        /// How fast the meters should go down.
        /// </summary>
        private int releaseRateMs = (int)ReleaseRateInit;

        /// <summary>
        /// How fast the meters should go down.
        /// </summary>
        public int ReleaseRate
        {
            get { return releaseRateMs; }
            set
            {
                releaseRateMs = value;
                releaseRateControl?.SetValue(new RealValueEventArgs(releaseRateMs), false);
                releaseDelta = RateToDelta(releaseRateMs, false);
            }
        }
        
        private void OnReleaseRateChanged(object sender, EventArgs e)
        {
            if (releaseRateFunction.Value is RealValueEventArgs ra)
            {
                // The release delta is negative, so the meter moves downward during release.
                releaseRateMs = ra.RealValueAsInt;
                releaseDelta = RateToDelta(releaseRateMs, false);
            }
        }

        private double releaseDelta = RateToDelta(ReleaseRateInit, false);

        /// <summary>
        /// I don't own <see cref="ReleaseRate"/> because the release calculation requires a maths delta.
        /// </summary>
        public double ReleaseDelta => releaseDelta;

        /// <summary>
        /// Creates the four console-wide knobs, then the viewers that listen for their values; call
        /// this once before expecting network changes.
        /// </summary>
        public void CreateAssignerFunctions()
        {
            // With instant attack enabled the knob may reach zero, which RateToDelta turns into
            // its largest step.
            var minAttack = Options.Options.IsMeterBallisticAttackRateInstant
                ? AttackRateMinInstant
                : AttackRateMinDefault;
            attackRateControl = new MeterSettingRealGenericFunction("MeterAttackRate", 0, AssignerRegularity.PerConsole,
                0, AttackRateInit, minAttack, AttackRateMax, new string[] {"Att", "Attack Ratio"});
            releaseRateControl = new MeterSettingRealGenericFunction("MeterReleaseRate", 0, AssignerRegularity.PerConsole,
                0, ReleaseRateInit, ReleaseRateMin, ReleaseRateMax, new string[] { "Rel", "Release Ratio" });
            peakHoldControl = new MeterSettingRealGenericFunction("MeterPeakHoldDuration", 0, AssignerRegularity.PerConsole,
                0, PeakHoldDurationInit, PeakHoldDurationMin, PeakHoldDurationMax, new string[] { "PkH", "Peak Hold Duration" });
            overloadRateControl = new MeterSettingRealGenericFunction("MeterOverloadHoldDuration", 0, AssignerRegularity.PerConsole,
                0, OverloadHoldDurationInit, OverloadHoldDurationMin, OverloadHoldDurationMax, new string[] { "OvH", "Overload Hold Duration" });


            CreateAssignerControls();

        }

        /// <summary>
        /// Each viewer's function id must match the name used in CreateAssignerFunctions, or its
        /// handler never fires.
        /// </summary>
        public void CreateAssignerControls()
        {
            attackRateFunction = new FunctionViewerControl(new NetworkFunctionId("MeterAttackRate", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Here));
            attackRateFunction.ValueChanged += OnAttackRateChanged;
            releaseRateFunction = new FunctionViewerControl(new NetworkFunctionId("MeterReleaseRate", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Here));
            releaseRateFunction.ValueChanged += OnReleaseRateChanged;
            peakHoldFunction = new FunctionViewerControl(new NetworkFunctionId("MeterPeakHoldDuration", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Here));
            peakHoldFunction.ValueChanged += OnPeakHoldChanged;
            overloadRateFunction = new FunctionViewerControl(new NetworkFunctionId("MeterOverloadHoldDuration", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Here));
            overloadRateFunction.ValueChanged += OnOverloadHoldDurationChanged;
        }



        /// <summary>
        /// Convert rate into a delta.  To ensure that the mechanism doesn't collapse, the rate generates a fixed
        /// distance.  If the number is negative, return a larger distance.
        /// </summary>
        /// <param name="rate">How long to travel, in the update ticks.</param>
        /// <param name="attack">True for attack rate, false for release rate.</param>
        public static double RateToDelta(double rate, bool attack)
        {
            // Zero or negative rates are clamped to 1 to avoid division by zero, giving the
            // largest step of 20000 (or -20000).
            var fixedRate = rate <= 0 ? 1 : rate;
            // Step size is inversely proportional to the rate: attack 10 gives 2000, release 500
            // gives -40.
            return attack ? 20000 / fixedRate : -20000 / fixedRate;
        }
    }
}
