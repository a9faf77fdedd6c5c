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
    /// </summary>
    public class RealToDeltaSwitch : RealToDeltaSwitchBase
    {
        /// <summary>
        /// Delta value by which to increment or decrement real value in the real control.
        /// </summary>
        public double Delta { get; set; }

        /// <summary>
        /// Real prepare event args.
        /// </summary>
        private PRIRORA.NetworkTypes.RealPrepareEventArgs realPrepareEvent;

        /// <summary>
        /// Real value event args.
        /// </summary>
        private PRIRORA.NetworkTypes.RealValueEventArgs realValueEvent;

        /// <summary>
        /// Initialises a new instance of the <see cref="RealToDeltaSwitch" /> class.
        /// </summary>
        /// <param name="realFunctionId"> The real function identifier. </param>
        /// <param name="switchFunctionName"> Name of the switch function. </param>
        /// <param name="switchFunctionLegends"> The switch function legends. </param>
        /// <param name="delta"> The delta value - whilst also set the initial delta value for delta assigner control. </param>
        /// <param name="realFunctionLocation"> Optionally specify where to find the real function. </param>
        public RealToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, double delta, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Contrologix)
            : base(realFunctionId, switchFunctionName, switchFunctionLegends, realFunctionLocation)
        {
            this.Delta = delta;
        }

        /// <summary>
        /// Applies the passed in prepare data to the control
        /// </summary>
        /// <param name="e"> Prepare event arguments. </param>
        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            // A wrong type leaves the field null, which makes the switch input invalid until a
            // correct prepare arrives.
            this.realPrepareEvent = e as RealPrepareEventArgs;
            if (this.realPrepareEvent == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Expected RealPrepareEventArgs, got " + e?.GetType());
            }
        }

        /// <summary>
        /// Applies the data from the control's display to the function.
        /// </summary>
        /// <param name="e"> The event arguments. </param>
        protected override void ApplyControlDisplayData(ValueEventArgs e)
        {
            // A wrong type clears the stored value, which disables both the validity check and the
            // action.
            this.realValueEvent = e as RealValueEventArgs;
            if (this.realValueEvent == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Expected RealValueEventArgs, got " + e?.GetType());
            }

            // Validity is recomputed from every new displayed value, because it depends on the
            // current value plus the delta.
            base.UpdateInputValidity();
        }

        /// <summary>
        /// Checks the target control's value with the Delta value to see if valid.
        /// </summary>
        /// <returns> True if delta value amount can be added to target control without clipping. </returns>
        protected override bool SwitchInputShouldBeValid()
        {
            bool inputShouldBeValid = false;

            if (base.SwitchInputShouldBeValid())
            {
                // Local copies make the null check and the reads use the same objects even if a
                // callback replaces the fields.
                var realPrepareEvent = this.realPrepareEvent;
                var realValueEvent = this.realValueEvent;
                if (realPrepareEvent != null && realValueEvent != null)
                {
                    double currentValue = realValueEvent.RealValue;
                    double travelMin = realPrepareEvent.TravelMin;
                    double travelMax = realPrepareEvent.TravelMax;

                    var candidateValue = currentValue + this.Delta;
                    // Inclusive range check: with travel 0 to 10, a current value of 9.5 and a
                    // delta of 1, the candidate 10.5 makes the input invalid.
                    inputShouldBeValid = candidateValue >= travelMin && candidateValue <= travelMax;
                }
            }

            return inputShouldBeValid;
        }

        /// <summary>
        /// Sets the value on the target control.
        /// </summary>
        /// <param name="surfaceId">The surface Id.</param>
        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            ValueEventArgs result = null;

            var realValueEvent = this.realValueEvent;
            if (realValueEvent != null)
            {
                // No clamping happens here; the result stays in range only while the validity
                // check holds.
                result = new PRIRORA.NetworkTypes.RealValueEventArgs(realValueEvent.RealValue + this.Delta, surfaceId);
            }

            return result;
        }
    }
}
