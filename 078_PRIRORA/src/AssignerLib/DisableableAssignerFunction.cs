using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// This function keeps the validity the caller asked for apart from the validity it applies;
    /// while it is disabled both applied validities are forced to Invalid.
    /// </summary>
    public abstract class DisableableAssignerFunction : AssignerFunction
    {
        private FunctionEnableState enabledState;
        private InputValidity currentInputValidity;
        private OutputValidity currentOutputValidity;

        protected DisableableAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.DefaultColour)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, outputValid,
                displayUnits, baseColour)
        {
        }

        protected DisableableAssignerFunction(FunctionId functionId, DisplayAs displayAs,
            ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.DefaultColour)
            : base(functionId, displayAs, initialValue, inputValid, outputValid,
                displayUnits, baseColour)
        {
            // These hold the validity the caller asked for, which is applied again on re-enable.
            currentInputValidity = inputValid;
            currentOutputValidity = outputValid;
            enabledState = FunctionEnableState.Enabled;
        }

        /// <summary>
        ///     Enable or disable this assigner function.
        /// </summary>
        /// <remarks>
        ///     When disabled, your implementation of <see cref="AssignerFunction.Input" /> will not be called
        ///     when the function is utilised.  Similarly, your <see cref="AssignerFunction.SendToDisplays" />
        ///     method will not actually send a value to any displays.  In addition, any key LEDs that this
        ///     function drives will appear dark.
        /// </remarks>
        public void SetEnable(FunctionEnableState enableState)
        {
            enabledState = enableState;
            // The non-short-circuit | makes sure both validities are applied even when the first
            // one reports a change.
            if (ApplyInputValidity(false) | ApplyOutputValidity(false))
            {
                PrepareAgain();
            }
        }

        /// <summary>
        ///     Short-hand method to enable and disable an assigner function by setting its input and output
        ///     validity.
        /// </summary>
        /// <param name="valid">
        ///     Whether to make the function valid (equivalent to setting
        ///     input validity to <see cref="InputValidity.Valid" /> and output validity to
        ///     <see cref="OutputValidity.Valid" />), or invalid (equivalent to setting
        ///     input validity to <see cref="InputValidity.Invalid" /> and output validity to
        ///     <see cref="OutputValidity.Invalid" />).
        /// </param>
        public void SetValidity(bool valid)
        {
            // Both setters run with prepare off, so at most one prepare pass follows from this
            // call.
            bool doPrepare;
            if (valid)
            {
                doPrepare = SetInputValidity(InputValidity.Valid, false);
                doPrepare |= SetOutputValidity(OutputValidity.Valid, false);
            }
            else
            {
                doPrepare = SetInputValidity(InputValidity.Invalid, false);
                doPrepare |= SetOutputValidity(OutputValidity.Invalid, false);
            }

            if (doPrepare)
            {
                PrepareAgain();
            }
        }

        /// <summary>
        /// A true result means the applied validity changed; while disabled a stored change can
        /// still return false.
        /// </summary>
        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            var rval = false;
            if (validity != currentInputValidity)
            {
                currentInputValidity = validity;
                rval = ApplyInputValidity(prepareAgain);
            }

            return rval;
        }

        public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            var rval = false;
            if (validity != currentOutputValidity)
            {
                currentOutputValidity = validity;
                rval = ApplyOutputValidity(prepareAgain);
            }

            return rval;
        }

        private bool ApplyInputValidity(bool prepareAgain = true)
        {
            // A disabled function is always reported as Invalid, whatever validity was requested.
            var validity = enabledState == FunctionEnableState.Enabled
                ? currentInputValidity
                : InputValidity.Invalid;
            return base.SetInputValidity(validity, prepareAgain);
        }

        private bool ApplyOutputValidity(bool prepareAgain = true)
        {
            var validity = enabledState == FunctionEnableState.Enabled
                ? currentOutputValidity
                : OutputValidity.Invalid;
            return base.SetOutputValidity(validity, prepareAgain);
        }
    }
}
