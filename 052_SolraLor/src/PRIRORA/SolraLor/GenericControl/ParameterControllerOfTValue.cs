using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.GenericControl.Grouping;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.GenericControl
{
    /// <summary>
    /// Helps to automatically link functions with attribute parameters.
    /// </summary>
    /// <typeparam name="TValue">The value type of the parameter.</typeparam>
    public abstract class ParameterController<TValue> : ParameterController, IControlsParameter<TValue>, IMonitorsParameter<TValue>, IMapsToParameter
    {
        /// <summary>
        /// Gets the function.
        /// </summary>
        private IParameterControllerFunction<TValue> ParameterControllerFunction
        {
            get { return parameterControllerFunction; }
            set { parameterControllerFunction = value; }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterController{TValue}"/> class.</summary>
        /// <param name="function">The wrapper function.</param>
        protected ParameterController(IParameterControllerFunction<TValue> function)
            : base(function.GenericFunction)
        {
            // The base constructor has already dereferenced function, so a null argument throws
            // before this assertion is reached.
            PriroraAssert.Assert(function != null);
            
            ParameterControllerFunction = function;
            // The function keeps a back-reference to this controller and routes its hardware
            // updates here, so one function instance must not be handed to two controllers.
            function.ParameterController = this;
            function.SetUpdateHardwareHandler(UpdateFunctionValue_GuiThread);
        }

        #endregion

        #region Attachment and Detachment

        /// <summary>
        /// Attaches to a parameter.
        ///
        /// <remarks>
        /// This can be called on the non-GUI thread.
        /// </remarks>
        /// </summary>
        /// <param name="attachingParameter">The token representing the attachment.</param>
        /// <returns><c>true</c> if the attaching succeeded, otherwise <c>false</c>.</returns>
        public virtual bool BeginAttaching(Parameter attachingParameter)
        {            
            // Attachment can begin on a non-GUI thread; the lock keeps the null check and the
            // assignment of attachedParameter together as one step.
            lock (syncRoot)
            {
                // Only one parameter may be attached at a time; a second attach fails until the
                // first is detached.
                if (Parameter != null)
                {
                    return false;
                }

                // A parameter whose value type differs from TValue is refused rather than
                // attached.
                var parameter = attachingParameter as Parameter<TValue>;
                if (parameter == null)
                {
                    return false;
                }

                // Configuration is flagged before the parameter is stored, so enabled, activity
                // and read-only events arriving mid-attach are ignored by
                // IsEventFromAttachedParameter.
                UndergoingConfiguration = true;
                attachedParameter = parameter;                          
                return true;
            }
        }

        bool IMapsToParameter.EndAttaching(Parameter parameter)
        {
            lock (syncRoot)
            {
                // Rejects end calls for any parameter other than the attached one, so mismatched
                // begin and end pairs leave state untouched.
                if (Parameter == null || Parameter != parameter)
                {
                    return false;
                }
                UndergoingConfiguration = false;
            }
            
            // Runs outside the lock because the handlers take syncRoot themselves and may reach
            // the GUI and grouping masters.
            HandleParameterChanged();
            return true;
        }    

        bool IMapsToParameter.BeginDetaching(Parameter parameter)
        {
            lock (syncRoot)
            {
                if (Parameter == null || Parameter != parameter)
                {
                    return false;
                }

                UndergoingConfiguration = true;
                return true;
            }
        }
      
        bool IMapsToParameter.EndDetaching(Parameter parameter)
        {
            lock (syncRoot)
            {
                if (Parameter == null || Parameter != parameter)
                {
                    return false;
                }

                // The reference is cleared before HandleParameterChanged, so that pass sees no
                // parameter and turns input and output off.
                attachedParameter = null;
                UndergoingConfiguration = false;
            }
            
            HandleParameterChanged();
            return true;
        }

        bool IMapsToParameter.BeginRefreshingAttachment(Parameter parameter)
        {
            lock (syncRoot)
            {
                if (Parameter == null || Parameter != parameter)
                {
                    return false;
                }

                UndergoingConfiguration = true;
            }

            return true;
        }

        bool IMapsToParameter.EndRefreshingAttachment(Parameter parameter)
        {
            lock (syncRoot)
            {
                if (Parameter == null || Parameter != parameter)
                {
                    return false;
                }

                UndergoingConfiguration = false;
            }
            
            HandleParameterChanged();
            return true;
        }

        Parameter IMapsToParameter.Parameter
        {
            get { return Parameter; }
        }
        #endregion

        #region Multislave to Master Value Forwarding

        /// <summary>
        /// In Gang Master Grouping we apply our parameter values to all our slaves.
        /// </summary>
        protected virtual bool ApplyParameterValuesToGroupingMasterWhenAllSlavesHaveValue(out TValue parameterValue)
        {
            // Default returns false, so no master value is derived from slaves unless a subclass
            // overrides this.
            parameterValue = default(TValue);
            return false;
        }

        #endregion

        #region Processing Parameter Input Events

        /// <summary>
        /// Called from Parameter on an arbitrary thread whenever the parameter governing this
        /// controller is done being attached or detached. Could cause logic on a GUI thread. 
        /// </summary>
        protected virtual void HandleParameterChanged()
        {
            // Order matters: output enablement is settled before the final step, which reads
            // OutputEnabled and InputEnabled to decide whether to push or pull a value.
            HandleParameterBookmarks_GuiThread();
            HandleMightSendChange_NonGuiThread();
            HandleParameterTagChange_GuiThread();
            HandleChangeToParameterEnabled_UngroupedOnly_GuiThread();
            // Passing true lets a primary state recaller push its function value to the parameter
            // instead of taking the parameter's value.
            HandleMightSendChange_GuiThread(true);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns whether the parameter controller should apply the value of its function to its parameter when attached
        /// and the grouping policy for the function is <see cref="PropagationPolicy.OwnsState"/>
        /// </summary>
        /// <returns>Whether the parameter controller should apply the value of its function upon attachment</returns>
        protected internal sealed override bool IsPrimaryParameterStateRecaller
        {
            get
            {
                lock (syncRoot)
                {
                    return Parameter != null && Parameter.ControllerIsPrimaryStateRecaller(this);
                }
            }           
        }

        /// <summary>
        /// Helper method to see if the controller is controlled by a parameter that owns state.
        /// </summary>
        protected bool ParameterOwnsState
        {
            get
            {
                lock (syncRoot)
                {
                    return Parameter != null && Parameter.PropagationPolicy == PropagationPolicy.OwnsState;
                }
            }
        }

        /// <summary>
        /// States whether the controller is attached to a parameter and able to request changes to its value.
        /// </summary>
        protected internal sealed override bool ControlsParameter
        {
            // Not locked: both fields are read once each, so a concurrent detach can change the
            // answer straight after.
            get { return Parameter != null && RequestSetValue != null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we are undergoing parameter configuration.
        /// </summary>
        public bool UndergoingConfiguration
        {
            get { return undergoingConfiguration; }
            private set { undergoingConfiguration = value; }
        }

        private Parameter<TValue> attachedParameter;
        private IParameterControllerFunction<TValue> parameterControllerFunction;

        /// <summary>
        /// The parameter this controller controls.
        /// </summary>
        protected Parameter<TValue> Parameter
        {
            get { return attachedParameter; }
        }

        private bool undergoingConfiguration;
        private Parameter<TValue>.RequestSetValue requestSetValue;
        private readonly object syncRoot = new object();

        /// <summary>
        /// Executes the action provided on the parameter controllers of the grouping master functions.
        /// </summary>
        /// <param name="actionToPerformOnGroupingMasterController">The action to be performed on grouping master parameter controllers.</param>
        protected void ForAllGroupingMasterParameterControllers(Action<ParameterController<TValue>> actionToPerformOnGroupingMasterController)
        {
            PriroraAssert.Assert(actionToPerformOnGroupingMasterController != null);

            ForAllGroupingMasterFunctions(function => actionToPerformOnGroupingMasterController(function.ParameterController as ParameterController<TValue>));
        }

        /// <summary>
        /// The Try Set Value event for the attached parameter.
        /// </summary>
        public Parameter<TValue>.RequestSetValue RequestSetValue
        {
            get { return requestSetValue; }
            private set { requestSetValue = value; }
        }

        #endregion

        #region IControlsParameter<TValue> Members

        /// <summary>
        /// Called when we are setting the request set value.
        /// </summary>
        /// <param name="requestParameterValueChange">
        /// The request value change method to call in order to change the parameter value.
        /// </param>
        void IControlsParameter<TValue>.SetRequestSetValueDelegate(Parameter<TValue>.RequestSetValue requestParameterValueChange)
        {
           RequestSetValue = requestParameterValueChange;
        }

        #endregion

        #region IMonitorsParameter<TValue> Members

        /// <summary>
        /// Called when the parameter value is updated.
        /// </summary>
        /// <param name="sender">
        /// The parameter sending the update.
        /// </param>
        /// <param name="args">
        /// The new parameter value.
        /// </param>
        void IMonitorsParameter<TValue>.ParameterValueUpdated(object sender, ParameterValueEventArgs<TValue> args)
        {
            var actualParameter = Parameter;
            // The assertion allows a null parameter on the message side only; a mismatched sender
            // still proceeds to apply the value.
            PriroraAssert.Assert(sender == actualParameter, string.Format("Got updated value from {0}, but parameter is {1}", sender, actualParameter ?? (object) "NULL"));

            // Any non-None mode means this controller is already relaying a value, so applying it
            // now would echo the change back.
            if (InputProcessingMode != InputProcessingMode.None)
            {
                return;
            }
            ApplyParameterValueToFunction(args.Value);
        }

        /// <summary>
        /// Called when the parameter is enabled.
        /// </summary>
        /// <param name="sender"> 
        /// The parameter sending the change.
        /// </param>        
        /// <param name="args">
        /// The args.
        /// </param>
        void IMonitorsParameter<TValue>.ParameterIsEnabledChanged(object sender, EventArgs args)
        {
            if (!IsEventFromAttachedParameter(sender, "enabled"))
            {
                return;
            }

            HandleParameterTagChange_GuiThread();
            HandleMightSendChange_NonGuiThread();
            HandleMightSendChange_GuiThread();
        }

        /// <summary>
        /// Called when the parameter is changed.
        /// </summary>
        /// <param name="sender"> 
        /// The parameter sending the change.
        /// </param>        
        /// <param name="args">
        /// The args.
        /// </param>
        void IMonitorsParameter<TValue>.ParameterIsActiveChanged(object sender, EventArgs args)
        {
            if (!IsEventFromAttachedParameter(sender, "activity"))
            {
                return;
            }

            HandleParameterTagChange_GuiThread();
            HandleMightSendChange_NonGuiThread();
            HandleMightSendChange_GuiThread();
        }

        /// <summary>
        /// Called when the parameter is changed.
        /// </summary>
        /// <param name="sender"> 
        /// The parameter sending the change.
        /// </param>        
        /// <param name="args">
        /// The args.
        /// </param>
        void IMonitorsParameter<TValue>.ParameterIsReadOnlyChanged(object sender, EventArgs args)
        {
            if (!IsEventFromAttachedParameter(sender, "read-only"))
            {
                return;
            }

            HandleParameterTagChange_GuiThread();
        }

        private bool IsEventFromAttachedParameter(object sender, string changeName)
        {
            // While attaching, detaching or refreshing, these events are dropped; the End step
            // re-evaluates all state through HandleParameterChanged.
            if (UndergoingConfiguration)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Not processing updated {0} because undergoing configuration", changeName);
                return false;
            }

            var actualParameter = Parameter;
            if (sender != actualParameter)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Got updated {0} from \"{1}\", but parameter should be \"{2}\"", changeName, sender, actualParameter != null ? actualParameter.ToString() : "NULL");
                return false;
            }
            return true;
        }

        #endregion
        #region Helpers

        /// <summary>
        /// Updates parameter bookmarks.
        /// </summary>
        private void HandleParameterBookmarks_GuiThread()
        {
            var actualParameter = Parameter;
            if (actualParameter == null)
            {
                return;
            }

            // A colour of None leaves the assigner's current base colour unchanged.
            var colour = actualParameter.Colour;
            if (colour != LedColourType.NotSet)
            {
                //ParameterController functions have to be assignable functions, so we know they have an assigner function.
                GenericFunction.GenericAssignerFunction.SetBaseColour(colour, true);
            }
        }

        /// <summary>
        /// Process an input event also forcing the evaulation of the parameter tag.
        /// </summary>
        private void HandleParameterTagChange_GuiThread()
        {
            lock (syncRoot)
            {
                // Input is enabled only when a parameter is attached, writable and a set-value
                // delegate has been supplied.
                SetInputEnabled(Parameter != null && !Parameter.IsReadOnly && ControlsParameter);
                UpdateMasterInputEnabled();
                HandleChangeToParameterEnabled_UngroupedOnly_GuiThread();
            }
        }

        /// <summary>
        /// Process an output event also forcing the evaluation of the parameter tag.
        /// </summary>
        private void HandleMightSendChange_NonGuiThread()
        {
            lock (syncRoot)
            {
                // Output follows the parameter's enabled state unless the subclass keeps it on for
                // any attached parameter.
                SetOutputEnabled(Parameter != null && (OutputAlwaysEnabledWhenParameterAttached || Parameter.IsEnabled));
                UpdateMasterOutputEnabled();
            }
        }

        /// <summary>
        /// Whether or not to allow the set of snapshot values.
        /// </summary>
        protected internal override bool ShouldAllowSnapshotValuePlayout
        {
            // With no parameter, snapshot playout is left to the function; once attached it needs
            // both control of the parameter and enabled input.
            get { return Parameter == null || ControlsParameter && InputEnabled; }
        }

        /// <summary>
        /// Process an input event also forcing the evaluation of the parameter tag.
        /// </summary>
        private void HandleChangeToParameterEnabled_UngroupedOnly_GuiThread()
        {
            lock (syncRoot)
            {
                SetSnapshotValuePlayoutAllowed(ShouldAllowSnapshotValuePlayout);
                UpdateMasterAllowSnapshotValuePlayout();
            }
        }

        /// <summary>
        /// Handles a function input when enabled.
        /// </summary>
        /// <param name="forceFunctionValueToBeApplied">Whether the function value is applied to the parameter when this controller is its primary state recaller</param>
        private void HandleMightSendChange_GuiThread(bool forceFunctionValueToBeApplied = false)
        {
            // All four conditions must hold; otherwise the controller falls back to taking the
            // parameter value when output is enabled.
            if (InputEnabled && IsPrimaryParameterStateRecaller && forceFunctionValueToBeApplied && AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller)
            {
                SetValueToFunction(ParameterControllerFunction.CurrentValue);
                return;   
            }

            if (OutputEnabled)
            {
                UpdatedParameterValue();
            }
        }

        /// <summary>
        /// Sets the function value when parameter changes.
        /// </summary>
        /// <param name="newValue">New parameter value.</param>
        private void UpdateFunctionValue_GuiThread(TValue newValue)
        {
            // Hardware updates caused by this controller applying a parameter value are ignored,
            // which breaks the function-to-parameter loop.
            if (InputProcessingMode != InputProcessingMode.None)
            {
                return;
            }

            if (Parameter == null)
            {
                return;
            }

            if (!SetValueToFunction(newValue))
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} failed to align parameter to function value {1}.", this, newValue);
            }
        }

        #endregion

        #region Multislave to Master Value Forwarding

        /// <summary>
        /// In Mono Path we forward the values of slaves which have Parameters up to their master grouping parent.
        /// </summary>
        private void UpdateMasterFunctionForMonoPath_NonGuiThread()
        {
            if (AppliesParameterValuesViaGroupingMasterWhenMonoSlave)
            {
                ForAllGroupingMasterParameterControllers(SetMasterValueWhenValueIsDefaultForMonoPaths);
            }
        }

        /// <summary>
        /// Requests that the parameter takes the given function value.
        /// </summary>
        /// <param name="newValue">New function value.</param>
        /// <returns>True if the parameter holds or was requested to take the value.</returns>
        private bool SetValueToFunction(TValue newValue)
        {
            try
            {
                // The delegate is copied once so a concurrent change cannot null it between the
                // check and the call.
                var setFunction = RequestSetValue;
                if (setFunction == null)
                {
                    return false;
                }

                Parameter<TValue> parameter;
                lock (syncRoot)
                {
                    if (Parameter == null)
                    {
                        return false;
                    }
                    parameter = Parameter;
                }

                TValue currentValue;
                // If the parameter cannot report a value, no request is sent and false is
                // returned.
                if (!parameter.GetValue(out currentValue))
                {
                    return false;
                }

                // An equal value is treated as success without sending a request; a null current
                // value always triggers a request.
                if (currentValue != null && currentValue.Equals(newValue))
                {
                    return true;
                }
                
                if (!MayEnterInputProcessingMode(InputProcessingMode.FromFunction))
                {
                    return false;
                }
                
                // The mode is reset in finally so an exception from the request does not leave
                // input processing stuck.
                InputProcessingMode = InputProcessingMode.FromFunction;
                try
                {
                    setFunction(newValue);
                }
                finally
                {
                    InputProcessingMode = InputProcessingMode.None;
                }
                return true;
            }
            finally
            {
                // Runs on every exit path, including early returns, so mono-path slaves are
                // checked whenever a value sync is attempted.
                UpdateMasterFunctionForMonoPath_NonGuiThread();
            }
        }

        /// <summary>
        /// Applies the current value of the attached parameter to the function.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the parameter value was applied, otherwise <c>false</c>.
        /// </returns>
        private bool UpdatedParameterValue()
        {
            try
            {
                Parameter<TValue> actualParameter;

                lock (syncRoot)
                {
                    if (Parameter == null)
                    {
                        return false;
                    }
                    actualParameter = Parameter;
                }

                TValue parameterValue;
                return actualParameter.GetValue(out parameterValue) && ApplyParameterValueToFunction(parameterValue);
            }
            finally
            {
                UpdateMasterFunctionForMonoPath_NonGuiThread();
            }
        }

        /// <summary>
        /// Applies the value of a parameter to a function.
        /// </summary>
        /// <param name="newValue">Parameter value to apply.</param>
        /// <returns> <c>true</c> if the function was aligned with the parameter, otherwise <c>false</c>.</returns>
        private bool ApplyParameterValueToFunction(TValue newValue)
        {
            if (!MayEnterInputProcessingMode(InputProcessingMode.FromParameter))
            {
                return false;
            }
            // Blocks re-entry: SetValue on the function would otherwise raise
            // UpdateFunctionValue_GuiThread and send the value back to the parameter.
            InputProcessingMode = InputProcessingMode.FromParameter;

            try
            {
                // If multiple slaves have parameter values, check to see if we can apply the value to the master
                var setToFunctionValue = true;
                var applyToManyToOneMaster = AppliesParameterValuesViaGroupingMasterWhenMonoSlave;
                var applyParameterValueToGroupingMaster = ApplyParameterValuesToGroupingMasterWhenAllSlavesHaveValue(out var masterValue);
                if (applyToManyToOneMaster || applyParameterValueToGroupingMaster)
                {
                    ForAllGroupingMasterParameterControllers(functionController =>
                    {
                        // The out value from the slave lookup is discarded.
                        var slaveControllers = functionController.GetSlaveParameterControllerFunctions(out _).ToList();
                        var applyMasterValues = applyParameterValueToGroupingMaster;
                        if (applyParameterValueToGroupingMaster)
                        {
                            // Check that all slaves to see if the values match the parameters
                            foreach (var slaveFunction in slaveControllers)
                            {
                                var slave = slaveFunction.ParameterController;
                                ParameterController<TValue> slaveValueController = slave as ParameterController<TValue>;
                                if (slaveValueController == null)
                                {
                                    PriroraAssert.Assert(false, "ParameterController.ApplyParameterValueToFunction found slave with non-matching parameter type " + slave.GetType() + " " + typeof(ParameterController<TValue>));
                                    continue;
                                }
                                
                                // Slaves without an attached parameter do not take part in the
                                // agreement check.
                                if (slaveValueController.Parameter == null)
                                {
                                    continue;
                                }
                                if (!applyMasterValues)
                                {
                                    continue;
                                }
                                
                                if (slaveValueController == this)
                                {
                                    // This controller's own parameter value is the incoming
                                    // newValue, which may not yet be readable from the parameter.
                                    if (!newValue.Equals(masterValue))
                                    {
                                        applyMasterValues = false;
                                    }
                                    continue;
                                }

                                TValue slaveParameterValue;
                                // A slave whose value cannot be read does not block the master
                                // update; only a readable, differing value does.
                                if (slaveValueController.Parameter.GetValue(out slaveParameterValue) && !slaveParameterValue.Equals(masterValue))
                                {
                                    applyMasterValues = false;
                                }
                            }
                        }
                        // With exactly one slave, that slave's value goes straight to the master,
                        // and the local function is left untouched.
                        if (applyToManyToOneMaster && slaveControllers.Count == 1)
                        {
                            functionController.ParameterControllerFunction.SetValue(newValue);
                            setToFunctionValue = false; // Don't forward the value to our function, if we're forwarding it up to our master
                        }
                        else if (applyMasterValues)
                        {
                            functionController.ParameterControllerFunction.SetValue(masterValue);
                        }
                    });
                }

                if (setToFunctionValue)
                {
                    // Reached when there is no master or the slave is not the only one on a mono
                    // path.
                    ParameterControllerFunction.SetValue(newValue);
                }
            }
            finally
            {
                InputProcessingMode = InputProcessingMode.None;
            }
            return true;
        }

        /// <summary>
        /// Checks this function if we're a slave parameter on Mono Path and we're at default.
        /// If so, it will reset us.
        /// </summary>
        /// <param name="groupingMasterController">The parameter controller of the grouping master.</param>
        private void SetMasterValueWhenValueIsDefaultForMonoPaths(ParameterController<TValue> groupingMasterController)
        {
            List<ParameterController<TValue>> slaveControllers = groupingMasterController.GetSlaveParameterControllerFunctions(out _)
                .Select(function => function.ParameterController)
                .OfType<ParameterController<TValue>>()
                .ToList();
            // The reset applies only to the single-slave case, as one slave shares the master's
            // value.
            if (slaveControllers.Count == 1)
            {
                // A single slave is on Mono Path
                if (!(ParameterControllerFunction.GenericFunction.GenericGrouping is LinkToMasterSlaveGenericGrouping) &&
                    !ParameterControllerFunction.GenericFunction.UngroupedValueEqualsInitValue())
                {
                    // on Mono Path the single Slave is not aligned to default. Set to Default.
                    Trace.TraceEvent(TraceEventType.Error, 0, "Value of Slave on Mono Path is not at the Default. Resetting.");
                    ParameterControllerFunction.GenericFunction.Reset();
                }
            }
        }
        #endregion
    }
}
