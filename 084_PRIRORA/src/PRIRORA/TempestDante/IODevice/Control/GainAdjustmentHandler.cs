using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// Host object that adjusts a range of gain parameters whenever the specified boolean gain-range-modifying parameters have their
    /// values changed.
    /// </summary>
    /// <remarks>
    /// <para>
    /// When the pad parameter changes, the values of the gain parameters are shifted up by the pad amount when the pad is engaged
    /// and down by it when the pad is released, and all values are pushed to the device together.
    /// </para>
    /// <para>
    /// If created specifying the range adjustment action, this class will call the action for each gain parameter whenever the
    /// accumulated range shift or the auto-pad state changes.
    /// </para>
    /// </remarks>
    public sealed class GainAdjustmentHandler : HardwareObject
    {
        /// <summary>
        /// The gain parameters that follow the range modifications.
        /// </summary>
        private readonly List<DecibelValueDeviceParameter> gainParameters;

        /// <summary>
        /// The network parameter of the auto-pad switch, if configured.
        /// </summary>
        private BoolParameter autoPadNetParameter;

        /// <summary>
        /// The pad switch parameter, if configured.
        /// </summary>
        private SwitchDeviceParameter padParameter;

        /// <summary>
        /// The gain shift in decibels applied when the pad is switched.
        /// </summary>
        private float padAmount;

        /// <summary>
        /// The device parameter that follows the auto-pad switch.
        /// </summary>
        private BoolDeviceParameter autoPadParameter;

        /// <summary>
        /// The last pad state seen.
        /// </summary>
        private bool isPadEngaged;

        /// <summary>
        /// Action called with each gain range, the auto-pad state and the accumulated range shift.
        /// </summary>
        private readonly Action<DecibelRange, bool, float> rangeAdjustmentAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="GainAdjustmentHandler"/> class with the specified parameters and the range adjustment action.
        /// </summary>
        /// <param name="micGainDeviceParameter">Gain parameter that will follow range modifications.</param>
        /// <param name="rangeAdjustmentAction">
        /// Action called with the gain range, the auto-pad state and the accumulated range shift.
        /// </param>
        public GainAdjustmentHandler(
            DecibelValueDeviceParameter micGainDeviceParameter,
            Action<DecibelRange, bool, float> rangeAdjustmentAction = default(Action<DecibelRange, bool, float>))
            : this(new List<DecibelValueDeviceParameter> { micGainDeviceParameter }, rangeAdjustmentAction)
        {
        }

        /// <summary>
        /// Handles aggregation and notification of gain range-modifying parameters.
        /// </summary>
        private GainRangeShiftAccumulator rangeShiftAccumulator = new GainRangeShiftAccumulator();

        /// <summary>
        /// Guards <see cref="isPadEngaged"/>.
        /// </summary>
        private readonly object padStateLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="GainAdjustmentHandler"/> class with the specified parameters and the
        /// range adjustment action.
        /// </summary>
        /// <param name="micGainDeviceParameters">Set of gain parameters to which range modifications will be applied.</param>
        /// <param name="rangeAdjustmentAction">
        /// Action called with each gain range, the auto-pad state and the accumulated range shift.
        /// </param>
        public GainAdjustmentHandler(
            IEnumerable<DecibelValueDeviceParameter> micGainDeviceParameters,
            Action<DecibelRange, bool, float> rangeAdjustmentAction = default(Action<DecibelRange, bool, float>))
        {
            // The assertion documents the precondition; AddRange would throw on null anyway.
            PriroraAssert.Assert(micGainDeviceParameters != null);
            this.rangeAdjustmentAction = rangeAdjustmentAction;
            this.gainParameters = new List<DecibelValueDeviceParameter>();
            this.gainParameters.AddRange(micGainDeviceParameters);
            // Subscribes for the object's lifetime; Dispose releases the accumulator, which ends
            // these notifications.
            this.rangeShiftAccumulator.AccumulatedRangeShiftChanged += this.OnAccumulatedRangeShiftChanged;
        }

        /// <summary>
        /// Returns true if the auto-pad switch is on.
        /// </summary>
        private bool IsAutoPadEnabled
        {
            get
            {
                // When there is no auto-pad switch, or its value cannot be read, auto-pad counts
                // as off.
                return this.autoPadNetParameter != null && this.autoPadNetParameter.GetValue(out bool autoPadValue) && autoPadValue;
            }
        }

        /// <summary>
        /// Configures the specified gain parameters to be adjusted by the pad switch parameter
        /// (via the <paramref name="padAmountInDecibels"/> argument).
        /// </summary>
        /// <param name="padDeviceParameter">Pad switch parameter.</param>
        /// <param name="padAmountInDecibels">Gain shift in decibels applied by the pad.</param>
        /// <param name="autopadDeviceParameter">Device parameter that follows the auto-pad switch.</param>
        /// <remarks>
        /// <para>
        /// Enables switched range shifting of the specified parameters by the pad switch parameter.
        /// </para>
        /// <para>
        /// If the parameters are never configured, they will not respond to or initiate switched range shifting.
        /// </para>
        /// </remarks>
        public void ConfigureChannelGainRangeModifiers(
            SwitchDeviceParameter padDeviceParameter,
            float padAmountInDecibels,
            BoolDeviceParameter autopadDeviceParameter)
        {
            // The auto-pad device parameter is stored even when no pad is given;
            // ConfigureDeviceGainRangeModifiers and OnAutoPadChanged mirror the auto-pad switch
            // into it when it is set.
            this.autoPadParameter = autopadDeviceParameter;
            if (padDeviceParameter != null)
            {
                this.padAmount = padAmountInDecibels;
                padParameter = padDeviceParameter;
                 
                // The pad is hooked on the preview event so gain compensation can be bundled
                // before the pad value goes out to the device.
                this.padParameter.PreviewValueUpdated += this.OnPadValueUpdatePreview;
                // The pad's NetParameter must already be built and be a BoolParameter, or this
                // cast throws.
                this.rangeShiftAccumulator.AttachSwitchedRangeShifter(
                    (BoolParameter)this.padParameter.NetParameter, this.padAmount);
            }
        }

        /// <summary>
        /// Configures the auto-pad switch and the operating level parameter that modify the gain ranges.
        /// </summary>
        /// <param name="autoPadEnable">Auto-pad switch parameter. While it is on, switched range shifting is suspended.</param>
        /// <param name="operatingLevel">Operating level parameter used as the continuous range offset.</param>
        public void ConfigureDeviceGainRangeModifiers(SwitchDeviceParameter autoPadEnable, IntDeviceParameter operatingLevel)
        {
            if (this.autoPadNetParameter != null)
            {
                // Unhooks any earlier auto-pad switch so calling this again does not leave
                // duplicate handlers.
                this.autoPadNetParameter.ValueUpdated -= this.OnAutoPadValueUpdated;
            }

            if (autoPadEnable != null)
            {
                this.autoPadNetParameter = autoPadEnable.NetParameter as BoolParameter;
                if (this.autoPadNetParameter != null)
                {
                    // Mirrors the switch's current value into the follower at once, when a
                    // follower has been configured.
                    if (this.autoPadParameter != null)
                    {
                        this.autoPadParameter.RequestSetValue(this.autoPadNetParameter.ValueAsObject);
                    }
                    this.autoPadNetParameter.ValueUpdated += this.OnAutoPadValueUpdated;
                }
            }

            if (operatingLevel != null)
            {
                this.rangeShiftAccumulator.SetContinuousRangeOffsetter(operatingLevel.NetParameter as IntParameter);
            }
            // Switched shifting is suspended while auto-pad is on, so the pad no longer moves the
            // gain range.
            this.rangeShiftAccumulator.SwitchedRangeShiftingIsSuspended = this.IsAutoPadEnabled;
            // Called even if nothing changed, so every gain range starts out matching the current
            // state.
            this.InvokeRangeAdjustmentAction();
        }

        /// <summary>
        /// Handles the event that the auto-pad switch has changed state.
        /// </summary>
        private void OnAutoPadChanged()
        {
            if (this.autoPadParameter != null)
            {
                this.autoPadParameter.RequestSetValue(this.autoPadNetParameter.ValueAsObject);
            }
            this.rangeShiftAccumulator.SwitchedRangeShiftingIsSuspended = this.IsAutoPadEnabled;
            this.InvokeRangeAdjustmentAction();
        }

        /// <summary>
        /// Invokes the range adjustment action so the parameter can adjust limits
        /// based on the current gain range shift state.
        /// </summary>
        private void InvokeRangeAdjustmentAction()
        {
            if (this.rangeAdjustmentAction != null)
            {
                foreach (var gainParameter in this.gainParameters)
                {
                    // IsAutoPadEnabled and the shift are read again for each parameter, so they
                    // could differ between parameters if they change during the loop.
                    this.rangeAdjustmentAction(gainParameter.Range, this.IsAutoPadEnabled, this.rangeShiftAccumulator.AccumulatedRangeShift);
                }
            }
        }

        /// <summary>
        /// Handles the pad parameter's value about to change: shifts the gain parameters by the pad amount and
        /// pushes the pad and gain values to the device together.
        /// </summary>
        /// <param name="sender">
        /// Event source.
        /// </param>
        /// <param name="e">
        /// Event information.
        /// </param>
        private void OnPadValueUpdatePreview(object sender, ParameterValueUpdatedPreviewEventArgs<bool> e)
        {
            bool padStateChanged = false;
            bool shouldCompensate;
            lock (this.padStateLock)
            {
                var previousPadState = this.isPadEngaged;
                // The pad state is recorded even when no compensation follows, so later previews
                // compare against the latest value.
                this.isPadEngaged = e.Value;
                padStateChanged = this.isPadEngaged != previousPadState;
            }

            // Compensation applies only to user-initiated changes. Values coming from the device,
            // values set on monitored threads and changes made while auto-pad is on are all
            // skipped.
            shouldCompensate = !e.UpdatingFromNativeValue && !ThreadContextProviderManager.Instance.ThreadContextProvider.IsOnAnyMonitoredThread() && !this.IsAutoPadEnabled;
            if (padStateChanged && shouldCompensate)
            {
                var list = new List<ParameterValueForHost<object>>();
                // The pad joins the batch only if it would have been pushed itself; line 778 then
                // stops that separate push.
                if (e.WillPushOutToDevice)
                {
                    list.Add(new ParameterValueForHost<object>
                    {
                        Parameter = this.padParameter,
                        ValueManager = ((ISupportsConMonValueManager)this.padParameter)?.ConMonValueManager,
                        FormattedValue = e.Value
                    });
                }

                foreach (var gainParameter in this.gainParameters)
                {
                    if (!gainParameter.IsReadOnly)
                    {
                        if (gainParameter.Value is float currentGain)
                        {
                            if (gainParameter is ISupportsConMonValueManager valueManagerHolder)
                            {
                                // Engaging the pad raises the gain by padAmount and releasing
                                // lowers it; for example, a 20 dB pad takes a 10 dB gain to 30 dB,
                                // then back to 10 dB.
                                float compensatedGain = currentGain + (this.isPadEngaged ? this.padAmount : -this.padAmount);
                                list.Add(new ParameterValueForHost<object>
                                {
                                    Parameter = gainParameter,
                                    ValueManager = valueManagerHolder.ConMonValueManager,
                                    FormattedValue = compensatedGain
                                });
                                // Set requests on this gain stay blocked until the range shift
                                // below has been applied, so the old range cannot clamp the new
                                // value.
                                gainParameter.BlockSetRequestsWhileRangeChanges(true);
                            }
                        }
                    }
                }

                // The range is shifted before the new gains are requested, so the compensated
                // values fall within the new limits.
                this.rangeShiftAccumulator.ForceSwitchedRangeShiftParameterState((BoolParameter)this.padParameter.NetParameter, this.isPadEngaged);

                foreach (var pair in list
                    .Where(item => item.Parameter is DecibelValueDeviceParameter && item.FormattedValue is float)
                    .Select(item => new KeyValuePair<DecibelValueDeviceParameter, float>(item.Parameter as DecibelValueDeviceParameter, (float)item.FormattedValue)))
                {
                    pair.Key.BlockSetRequestsWhileRangeChanges(false);
                    // The value is applied locally without pushing to the host; the pad and gains
                    // are sent together in one SetValuesInHost call below.
                    pair.Key.RequestSetValue(pair.Value, false);
                }

                // Stops the pad from pushing by itself, since its value is already in the batch.
                e.WillPushOutToDevice = false;
                SlavedToIxsaRioComponentExtensions.Instance.SetValuesInHost(list);
            }
        }

        /// <summary>
        /// Handles the event that the auto-pad switch has changed its value.
        /// </summary>
        /// <param name="sender">
        /// Event source.
        /// </param>
        /// <param name="e">
        /// Event information.
        /// </param>
        private void OnAutoPadValueUpdated(object sender, ParameterValueEventArgs<bool> e)
        {
            this.OnAutoPadChanged();
        }

        /// <summary>
        /// Handles event that the accumulated gain range shift state has changed.
        /// </summary>
        /// <param name="sender">
        /// Event source.
        /// </param>
        /// <param name="e">
        /// Event information.
        /// </param>
        private void OnAccumulatedRangeShiftChanged(object sender, EventArgs e)
        {
            this.InvokeRangeAdjustmentAction();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.rangeShiftAccumulator?.Dispose();
                    // Set to null so a repeated Dispose, and the null-conditional above, do not
                    // dispose it twice.
                    this.rangeShiftAccumulator = null;
                    if (this.padParameter != null)
                    {
                        this.padParameter.PreviewValueUpdated -= this.OnPadValueUpdatePreview;
                    }
                    // Only the list is cleared; the gain parameters are not disposed, since this
                    // class does not own them.
                    this.gainParameters.Clear();
                    if (this.autoPadNetParameter != null)
                    {
                        this.autoPadNetParameter.ValueUpdated -= this.OnAutoPadValueUpdated;
                        this.autoPadNetParameter = null;
                    }
                }
            }
            finally
            {
                // The base dispose runs even if unhooking throws.
                base.Dispose(disposing);
            }
        }
    }
}
