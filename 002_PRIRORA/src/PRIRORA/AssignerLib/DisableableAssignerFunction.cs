using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /**********************************************************************************
     Defines a class to represent a disableable instance of an assignable function.
    */
    public abstract class DisableableAssignerFunction : AssignerFunction
    {
        /**********************************************************************************
         Construct the function with a name and initial value.
        */
        protected DisableableAssignerFunction(string name, AssignerRegularity regularity,
                                              int regular, int index, DisplayAs displayAs,
                                              ValueEventArgs initialValue = null,
                                              InputValidity inputValid = DefaultInputValidity,
                                              OutputValidity outputValid = DefaultOutputValidity,
                                              DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown,
                                              LedColourType baseColour = LedColourType.NotSet)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue,
                                  inputValid, outputValid, displayUnits, baseColour)
        {
        }

        /**********************************************************************************
         Construct the function with a name and initial value.
        */
        protected DisableableAssignerFunction(FunctionId functionId, DisplayAs displayAs,
                                              ValueEventArgs initialValue = null,
                                              InputValidity inputValid = DefaultInputValidity,
                                              OutputValidity outputValid = DefaultOutputValidity,
                                              DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown,
                                              LedColourType baseColour = LedColourType.NotSet)
            : base(functionId, displayAs, initialValue, inputValid, outputValid,
                                   displayUnits, baseColour)
        {
            // Requested values are kept apart from the effective ones so they can be restored when
            // the function is re-enabled.
            requestedInputValidity = inputValid;
            requestedOutputValidity = outputValid;

            // by default, the enablity is always enabled
            functionEnableState = FunctionEnableState.Enabled;
        }

        /**********************************************************************************
         Allows the function to be disabled without it being permanently set Never input or
         output valid.
         Set to enabled to allow correct operation, set to disabled to avoid the function's
         sections if the assignment is delayed, for example by waiting for a response to a
         request.

         This function should be set through SetValidity or SetEnable and not other
         functions for the disableable functions to work correctly. However, since SetValidity
         will be overridden by cabalities the derived class may decide to disallow the changing
         of validities by setting InputValid or OutputValid.
        */
        public void SetEnable(FunctionEnableState enableState)
        {
            // Disabling forces both validities to Never while keeping the requested ones for
            // later.
            functionEnableState = enableState;

            // Non-short-circuit OR so both validities are updated, then a single re-prepare covers
            // both changes.
            if (UpdateInputValidity(false) | UpdateOutputValidity(false))
            {
                PrepareAgain();
            }
        }

        /**********************************************************************************
         Sets the validity state of the functions abilities. Set to true to allow use,
         false to allow disuse, same as SetEnable.
        */
        public void SetValidity(bool valid)
        {
            bool results;

            if (valid)
            {
                // Both setters run with re-prepare off so at most one PrepareAgain follows both
                // changes.
                results = SetInputValidity(InputValidity.InputValid, prepareAgain: false);
                results |= SetOutputValidity(OutputValidity.OutputValid, prepareAgain: false);
            }
            else
            {
                results = SetInputValidity(InputValidity.InputInvalid, prepareAgain: false);
                results |= SetOutputValidity(OutputValidity.OutputInvalid, prepareAgain: false);
            }

            if (results)
            {
                PrepareAgain();
            }
        }

        /**********************************************************************************
         Sets signalling validity.
         Returns false if the arguments do not cause a change. Returns true if the arguments
         cause a change.
        */
        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            bool result = false;

            // Compares against the requested value, so a change made while disabled is stored and
            // returns false from the effective setter.
            if (validity != requestedInputValidity)
            {
                requestedInputValidity = validity;
                result = UpdateInputValidity(prepareAgain);
            }

            return result;
        }

        /**********************************************************************************
         Sets signalling validity.
         Returns false if the arguments do not cause a change. Returns true if the arguments
         cause a change.
        */
        public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            bool result = false;
            
            if (validity != requestedOutputValidity)
            {
                requestedOutputValidity = validity;
                result = UpdateOutputValidity(prepareAgain);
            }

            return result;
        }

        /**********************************************************************************
         Changes the overall function validity based on the enability of the individual
         abilities. Passes prepareAgain through to base class.
        */
        private bool UpdateInputValidity(bool prepareAgain = true)
        {
            // While disabled the effective value is Never regardless of the request; for example
            // requested Always gives Never until re-enabled.
            InputValidity result = functionEnableState == FunctionEnableState.Enabled ? requestedInputValidity : InputValidity.InputInvalid;

            return base.SetInputValidity(result, prepareAgain);
        }

        /**********************************************************************************
         Changes the overall function validity based on the enability of the individual
         abilities. Passes prepareAgain through to base class.
        */
        private bool UpdateOutputValidity(bool prepareAgain = true)
        {
            OutputValidity result = functionEnableState == FunctionEnableState.Enabled ? requestedOutputValidity : OutputValidity.OutputInvalid;

            return base.SetOutputValidity(result, prepareAgain);
        }

        /**********************************************************************************
         The enable state of the function.
        */
        private FunctionEnableState functionEnableState;

        /**********************************************************************************
         The input validity requested for the function, used while it is enabled.
        */
        private InputValidity requestedInputValidity;

        /**********************************************************************************
         The output validity requested for the function, used while it is enabled.
        */
        private OutputValidity requestedOutputValidity;
    }
}
