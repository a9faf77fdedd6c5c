/*
 * Builds a boolean parameter controller whose function acts as a one-shot "clear attention"
 * trigger. Setting the value to true lets the base hardware update run once, and the function then
 * resets itself to false. Two constructors cover building the FunctionId from its parts or passing
 * one ready made.
 */
namespace PRIRORA.IODevice.GenericControl
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor.GenericControl;
    using PRIRORA.SolraLor.GenericControl.GenericFunctions;
    using PRIRORA.NetworkTypes;

    public sealed class ClearAttentionLedsParameterController : BoolParameterController
    {
        public ClearAttentionLedsParameterController(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
            : this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex))
        {
        }

        public ClearAttentionLedsParameterController(FunctionId functionId)
            : base(new ClearAttentionFunction(functionId))
        {
        }

        [Grouping("MasterSetsSlaves"), Storage("None")]
        private sealed class ClearAttentionFunction : BoolParameterControlBoolGenericFunction
        {
            /// <summary>
            /// These are the labels handed to the base function, to be shown for this function.
            /// </summary>
            private static readonly string[] Names = { "ClAt", "Clear", "Clear Att", "Clear Attention" };

            public ClearAttentionFunction(FunctionId functionId)
                : base(functionId, Names, AutoSection.None, false)
            {
            }

            /// <summary>
            /// Calls the base first, so the true value reaches the hardware before it is reset.
            /// </summary>
            protected override void UpdateHardware()
            {
                base.UpdateHardware();
                if (CurrentBoolValue.BoolValue)
                {
                    // Resets the value with origin Internal, so the control returns to false after
                    // each press. The next true is then a new change.
                    SetValue(BoolValueEventArgs.False, false, FunctionNewValueOrigin.Internal);
                }
            }
        }
    }
}
