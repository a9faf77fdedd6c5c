/*
 * Shows text to displays as a touch message, starting from an optional initial value and legends;
 * input is marked invalid and ignored.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class StringDisplayAssignerFunction : AssignerFunction
    {
        public StringDisplayAssignerFunction(FunctionId functionId, TextValueEventArgs initialValue = null,
            string[] legends = null)
            : base(functionId, DisplayAs.TouchMessage, initialValue, InputValidity.Invalid, OutputValidity.Valid)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        public StringDisplayAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            TextValueEventArgs initialValue = null, string[] legends = null)
            : this(new FunctionId(name, regularity, regular, index), initialValue, legends)
        {
        }

        /// <summary>
        /// Empty because input is invalid; touches are still tracked by
        /// AssignerFunction.SaveSolution.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
        }
    }
}
