/*
 * Base for integer functions that clamp incoming values into a travel range before passing them to
 * the derived IntInput. The range defaults to the whole int range, so nothing is clamped until it
 * is set, and it reaches controls through IntPrepareEventArgs during collation.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public abstract class IntAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("IntAssignerFunction");

        private int travelMin = int.MinValue, travelMax = int.MaxValue;

        protected IntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, ValueEventArgs initVal = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid)
            : base(name, regularity, regular, index, displayAs, initVal, inputValid, outputValid)
        {
        }

        /// <summary>
        /// Same as the other constructor, plus an initial travel range.
        /// </summary>
        protected IntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, IntValueEventArgs initVal, int min, int max,
            InputValidity inputValid = InputValidity.Valid, OutputValidity outputValid = OutputValidity.Valid)
            : this(name, regularity, regular, index, displayAs, initVal, inputValid, outputValid)
        {
            travelMin = min;
            travelMax = max;
        }

        /// <summary>
        /// Re-prepares at once so controls receive the new range.
        /// </summary>
        public void SetRange(int min, int max)
        {
            travelMin = min;
            travelMax = max;
            PrepareAgain();
        }

        protected internal override void Input(ValueEventArgs e)
        {
            IntValueEventArgs intPrepareData;

            if ((intPrepareData = e as IntValueEventArgs) != null)
            {
                int value;
                // Clamps into travelMin..travelMax; e.g. with 0 and 10, an input of 15 becomes 10,
                // -3 becomes 0 and 7 stays 7.
                if (intPrepareData.IntValue < travelMin)
                {
                    value = travelMin;
                }
                else if (intPrepareData.IntValue > travelMax)
                {
                    value = travelMax;
                }
                else
                {
                    value = intPrepareData.IntValue;
                }

                IntInput(new IntValueEventArgs(value));
            }
            else
            {
                // Non-integer values are logged and dropped; IntInput is not called.
                trace.TraceEvent(TraceEventType.Error, 0, "{0} Input received value of unsupported type {1}.", Id,
                    e.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                // Created before the base call so the base keeps this subtype instead of making a
                // plain PrepareEventArgs.
                PrepareData = new IntPrepareEventArgs();
            }

            var intPrepareData = PrepareData as IntPrepareEventArgs;
            PriroraAssert.Assert(intPrepareData != null);
            intPrepareData.TravelMin = travelMin;
            intPrepareData.TravelMax = travelMax;

            base.CollatePrepareData();
        }

        protected abstract void IntInput(IntValueEventArgs e);
    }
}
