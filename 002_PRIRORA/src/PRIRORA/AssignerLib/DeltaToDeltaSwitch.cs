namespace PRIRORA.AssignerLib
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using Assigner;

    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// This is an Action type.
    /// When an instance of this object is created, it adds functions/controls to allow a
    /// Surface to add/subtract a delta from a control that is displaying real values on a different surface.
    /// The assigner set must add a mute/solo button (switch) which if switched on, does not adjust the target control,
    /// but allows switching to another bank.
    ///
    /// Unlike RealToDeltaSwitch, this delta switch has it's value set at built time, not at runtime
    /// </summary>
    public class DeltaToDeltaSwitch : RealToDeltaSwitchBase
    {
        /// <summary>
        /// Delta value by which to increment or decrement real value in the real control.
        /// </summary>
        public int DeltaPercentage { get; set; }

        /// <summary>
        /// Initialises a new instance of the <see cref="DeltaToDeltaSwitch" /> class.
        /// </summary>
        /// <param name="realFunctionId"> The real function identifier. </param>
        /// <param name="switchFunctionName"> Name of the switch function. </param>
        /// <param name="switchFunctionLegends"> The switch function legends. </param>
        /// <param name="deltaPercentage"> The delta percentage value - directly set the delta value for delta assigner control. </param>
        /// <param name="realFunctionLocation"> Optionally specify where to find the real Function. </param>
        public DeltaToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, int deltaPercentage, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Contrologix)
            : base(realFunctionId, switchFunctionName, switchFunctionLegends, realFunctionLocation)
        {
            // A zero percentage would send a step that changes nothing.
            PriroraAssert.Assert(deltaPercentage != 0, "deltaPercentage is zero");
            this.DeltaPercentage = deltaPercentage;
        }

        /// <summary>
        /// Applies the passed in prepare data to the control
        /// </summary>
        /// <param name="e"> Prepare event arguments. </param>
        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            // Only the type is checked; the prepare data itself is not stored, and this switch
            // keeps no range check.
            if (!(e is DeltaPrepareEventArgs))
            {
                s_trace.TraceEvent(TraceEventType.Error, "Expected DeltaPrepareEventArgs, got " + e?.GetType());
            }
        }

        /// <summary>
        /// Sets the value on the target control.
        /// </summary>
        /// <param name="surfaceId">The surface Id.</param>
        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            // The step is the percentage over 100 with its size as the absolute value: -5 gives
            // (-5, 100, 5), a step of 5 percent downwards.
            return new DeltaValueEventArgs(this.DeltaPercentage, 100, Math.Abs(this.DeltaPercentage), surfaceId);
        }
    }
}
