/*
 * Maps a double value onto a control position range of 0 to 10 through a pluggable ILaw, and keeps
 * a displayed input value, the control position and the inherited Value in step. Changes arrive
 * from three directions: the view moving the control through ControlPosition, a command or binding
 * setting InputValue, and the server pushing values through StoreLatestValueFromServer. While
 * StartProcessingInput has set IsProcessingInput, server values are only stored, and
 * StopProcessingInput applies the latest one when the interaction ends. SetMinimumAndMaximum
 * updates the bounds, the validation rule and the zero position, and each derived quantity raises
 * both PropertyChanged and its own event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using GuiSeverityTraceSource = PRIRORA.GUIUtils.HelperClasses.GuiSeverityTraceSource;

namespace PRIRORA.UIFramework
{
    public class RealValueViewModel : PropertyViewModel<double>
    {
        private static readonly SeverityTraceSource s_trace = new GuiSeverityTraceSource("RealValueVM");

        private double travelMultiplier = 1;
        /// <summary>
        /// Running sum of the control positions received in delta mode; StartProcessingInput sets
        /// it back to 0, so each interaction starts from zero.
        /// </summary>
        private double deltaPosition;
        private bool inDeltaMode;
        /// <summary>
        /// Control positions span 0 to 10; because the minimum is 0, ControlPositionRange equals
        /// MaxControlPosition.
        /// </summary>
        public const double MinControlPosition = 0.0;
        public const double MaxControlPosition = 10.0;
        public const double ControlPositionRange = MaxControlPosition;
        /// <summary>
        /// Bindable list of rules for the view. CreateValidationRules puts rangeValidationRule in
        /// it, and UpdateValidRange keeps that rule's bounds equal to Minimum and Maximum.
        /// </summary>
        private List<ValidationRule> validationRules;
        private MinMaxDoubleValidationRule rangeValidationRule;
        private bool isProcessingInput;
        private double currentControlPosition;
        private double currentInputValue;
        private string displayUnits = string.Empty;
        private double minimum;
        private double maximum;
        private bool infiniteRotationMode;
        private bool topDownVerticalTravel;
        private bool crossesZero;
        private double zeroPosition;
        private ILaw activeLaw;
        private Action<bool> sendTouchSense;
        /// <summary>
        /// When true, server values may lie outside Minimum..Maximum. InputValue shows them as
        /// received, but they are clamped before being converted to a control position.
        /// </summary>
        private bool isServerValueUnclamped;
        /// <summary>
        /// Null until the first StoreLatestValueFromServer call, and null again after Reset.
        /// </summary>
        private double? latestValueFromServer;
        private EventHandler minimumChanged;
        private EventHandler maximumChanged;
        private EventHandler inputValueChanged;
        private EventHandler controlPositionChanged;
        private EventHandler zeroPositionChanged;
        private EventHandler lawChanged;

        public RealValueViewModel(bool serverValueUnclamped = false)
        {
            // CreateValidationRules must run before Minimum or Maximum can change, because their
            // setters write into rangeValidationRule.
            ServerValueUnclamped = serverValueUnclamped;
            CreateCommands();
            CreateValidationRules();
        }

        public bool InDeltaMode
        {
            get { return inDeltaMode; }
            set { inDeltaMode = value; }
        }

        public List<ValidationRule> ValidationRules
        {
            get { return validationRules; }
            set { validationRules = value; }
        }

        public Action<bool> SendTouchSense
        {
            get { return sendTouchSense; }
            set { sendTouchSense = value; }
        }

        public bool ServerValueUnclamped
        {
            get { return isServerValueUnclamped; }
            private set { isServerValueUnclamped = value; }
        }

        public double? LatestValueFromServer
        {
            get { return latestValueFromServer; }
            private set { latestValueFromServer = value; }
        }

        /// <summary>
        /// True between StartProcessingInput and StopProcessingInput. While it is set,
        /// ApplyLatestValueFromServer and the Law setter leave the control position alone, so
        /// server updates don't fight the user's input.
        /// </summary>
        public bool IsProcessingInput
        {
            get { return isProcessingInput; }
            set
            {
                if (value == isProcessingInput)
                {
                    return;
                }

                isProcessingInput = value;
                OnPropertyChanged("IsProcessingInput");
            }
        }

        public double InputValue
        {
            get { return currentInputValue; }
            set
            {
                // InputValue and the control position use the value clamped to Minimum..Maximum;
                // with a range of 0..10, 12 becomes 10. Value is assigned the argument itself, and
                // it is assigned last.
                double limited = value.RangeLimit(Minimum, Maximum);
                SetInputValue(limited);
                SetControlPosition(ValueToControlPosition(limited));
                Value = value;
            }
        }

        public double Minimum
        {
            get { return minimum; }
            private set
            {
                if (value == minimum)
                {
                    return;
                }

                minimum = value;
                OnPropertyChanged("Minimum");
                OnMinimumChanged();
                // Passing false selects the minimum side of the validation rule; the Maximum
                // setter passes true.
                UpdateValidRange(false);
            }
        }

        public double Maximum
        {
            get { return maximum; }
            private set
            {
                if (value == maximum)
                {
                    return;
                }

                maximum = value;
                OnPropertyChanged("Maximum");
                OnMaximumChanged();
                UpdateValidRange(true);
            }
        }

        /// <summary>
        /// The value the law gives at control position 0, or Minimum when no law is set; the Law
        /// setter raises its change notification.
        /// </summary>
        public double ValueAtMinimumControlPosition
        {
            get
            {
                ILaw law = Law;
                return law?.ControlToFunction(MinControlPosition) ?? Minimum;
            }
        }

        public double ValueAtMaximumControlPosition
        {
            get
            {
                ILaw law = Law;
                return law?.ControlToFunction(MaxControlPosition) ?? Maximum;
            }
        }

        public double TravelMultiplier
        {
            get { return travelMultiplier; }
            set
            {
                if (value == travelMultiplier)
                {
                    return;
                }

                travelMultiplier = value;
                OnPropertyChanged("TravelMultiplier");
            }
        }

        public bool InfiniteRotationMode
        {
            get { return infiniteRotationMode; }
            set
            {
                if (value == infiniteRotationMode)
                {
                    return;
                }

                infiniteRotationMode = value;
                OnPropertyChanged("InfiniteRotationMode");
            }
        }

        public bool TopDownVerticalTravel
        {
            get { return topDownVerticalTravel; }
            set
            {
                if (value == topDownVerticalTravel)
                {
                    return;
                }

                topDownVerticalTravel = value;
                OnPropertyChanged("TopDownVerticalTravel");
            }
        }

        public bool CrossesZero
        {
            get { return crossesZero; }
            private set
            {
                if (crossesZero == value)
                {
                    return;
                }

                crossesZero = value;
                OnPropertyChanged("CrossesZero");
            }
        }

        public string DisplayUnits
        {
            get { return displayUnits; }
            set
            {
                if (value == displayUnits)
                {
                    return;
                }

                displayUnits = value;
                OnPropertyChanged("DisplayUnits");
            }
        }

        public double ControlPosition
        {
            get { return currentControlPosition; }
            // Every write goes through UpdateControlPositionAndValue, which subclasses may
            // override. The getter returns the last position stored by SetControlPosition.
            set { UpdateControlPositionAndValue(value); }
        }

        public double ZeroPosition
        {
            get { return zeroPosition; }
            private set
            {
                if (value == zeroPosition)
                {
                    return;
                }

                zeroPosition = value;
                OnPropertyChanged("ZeroPosition");
                OnZeroPositionChanged();
            }
        }

        public ILaw Law
        {
            get { return activeLaw; }
            set
            {
                // Null is accepted, as Reset shows. Unless the user is interacting, the latest
                // server value is re-mapped onto the new law's scale, clamped first when
                // ServerValueUnclamped. ValueAtMinimumControlPosition and
                // ValueAtMaximumControlPosition depend on the law, so their notifications follow.
                activeLaw = value;
                double? valueFromServer = LatestValueFromServer;
                if (valueFromServer != null && !IsProcessingInput)
                {
                    double valueToUse = valueFromServer.Value;
                    if (ServerValueUnclamped)
                    {
                        valueToUse = valueToUse.RangeLimit(Minimum, Maximum);
                    }

                    SetControlPosition(ValueToControlPosition(valueToUse));
                }

                OnPropertyChanged("Law");
                OnLawChanged();
                OnPropertyChanged("ValueAtMinimumControlPosition");
                OnPropertyChanged("ValueAtMaximumControlPosition");
            }
        }

        public ICommand StartProcessingInputCommand { get; private set; }

        public ICommand StopProcessingInputCommand { get; private set; }

        public ICommand SetInputValueCommand { get; private set; }

        protected virtual void UpdateControlPositionAndValue(double newControlPosition)
        {
            // Delta mode treats each incoming position as an increment. Value gets the increment
            // and the control position gets the unclamped running sum: 0.5 then 0.3 gives Values
            // of 0.5 and 0.3 and a control position of 0.8. InputValue is left unchanged.
            if (InDeltaMode)
            {
                Value = newControlPosition;
                deltaPosition += newControlPosition;
                SetControlPosition(deltaPosition);
                return;
            }

            // Absolute mode clamps to 0..10 before conversion, so 12 becomes 10 and Value is the
            // law's value at 10. InputValue and ControlPosition notify before Value is assigned.
            double rangeLimited = newControlPosition.RangeLimit(MinControlPosition, MaxControlPosition);
            double newValueFromControlPosition = ControlPositionToValue(rangeLimited);
            SetInputValue(newValueFromControlPosition);
            SetControlPosition(rangeLimited);
            Value = newValueFromControlPosition;
        }

        private void CreateCommands()
        {
            StartProcessingInputCommand = new SimpleCommand { ExecuteDelegate = OnStartProcessingInputCommand };
            StopProcessingInputCommand = new SimpleCommand { ExecuteDelegate = OnStopProcessingInputCommand };
            SetInputValueCommand = new SimpleCommand { ExecuteDelegate = OnSetInputValueCommand };
        }

        /// <summary>
        /// The rule starts with the current Minimum and Maximum, both 0 on a new instance. Later
        /// bound changes are copied in by UpdateValidRange instead of rebuilding the rule.
        /// </summary>
        private void CreateValidationRules()
        {
            ValidationRules = new List<ValidationRule>();
            rangeValidationRule = new MinMaxDoubleValidationRule
            {
                ValidRange = new MinMaxDoubleRangeChecker
                {
                    Minimum = Minimum,
                    Maximum = Maximum
                }
            };

            ValidationRules.Add(rangeValidationRule);
        }

        /// <summary>
        /// The comparison is exact, so an unchanged value raises neither PropertyChanged nor
        /// InputValueChanged; SetControlPosition below follows the same rule.
        /// </summary>
        protected void SetInputValue(double inputValue)
        {
            if (inputValue == currentInputValue)
            {
                return;
            }

            currentInputValue = inputValue;
            OnPropertyChanged("InputValue");
            OnInputValueChanged();
        }

        protected void SetControlPosition(double controlPosition)
        {
            if (controlPosition == currentControlPosition)
            {
                return;
            }

            currentControlPosition = controlPosition;
            OnPropertyChanged("ControlPosition");
            OnControlPositionChanged();
        }

        /// <summary>
        /// Without a law this logs an error and returns 0 instead of throwing, so callers such as
        /// UpdateZeroPosition still get a position.
        /// </summary>
        public double ValueToControlPosition(double value)
        {
            ILaw law = Law;
            if (law == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ValueToControlPosition called, but Law is null. Returning MinControlPosition");

                return MinControlPosition;
            }

            return law.FunctionToControl(value);
        }

        /// <summary>
        /// Mirrors ValueToControlPosition; without a law the result falls back to Minimum.
        /// </summary>
        public double ControlPositionToValue(double controlPosition)
        {
            ILaw law = Law;
            if (law == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ControlPositionToValue called, but Law is null. Returning Minimum");

                return Minimum;
            }

            return law.ControlToFunction(controlPosition);
        }

        /// <summary>
        /// Minimum is assigned before Maximum, and each updates its side of the validation rule and
        /// raises its own events. The zero position is recomputed only after both are in place,
        /// using the current law.
        /// </summary>
        public void SetMinimumAndMaximum(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            UpdateZeroPosition();
        }

        /// <summary>
        /// The zero position is where the control sits for value 0 when the range contains 0,
        /// otherwise for the bound nearest 0. For example, -5..10 gives CrossesZero true and the
        /// position of 0, 2..10 gives the position of 2, and -10..-3 gives the position of -3.
        /// </summary>
        private void UpdateZeroPosition()
        {
            if (Minimum >= 0)
            {
                CrossesZero = false;
                ZeroPosition = ValueToControlPosition(Minimum);
                return;
            }

            if (Maximum <= 0)
            {
                CrossesZero = false;
                ZeroPosition = ValueToControlPosition(Maximum);
                return;
            }

            CrossesZero = true;
            ZeroPosition = ValueToControlPosition(0.0);
        }

        private void UpdateValidRange(bool maximumChanged)
        {
            if (maximumChanged)
            {
                rangeValidationRule.ValidRange.Maximum = Maximum;
                return;
            }

            rangeValidationRule.ValidRange.Minimum = Minimum;
        }

        /// <summary>
        /// The value is always recorded. It reaches the UI only when no input is being processed;
        /// otherwise StopProcessingInput applies it later.
        /// </summary>
        public void StoreLatestValueFromServer(double valueFromServer)
        {
            LatestValueFromServer = valueFromServer;
            ApplyLatestValueFromServer();
        }

        private void ApplyLatestValueFromServer()
        {
            if (IsProcessingInput)
            {
                return;
            }

            double? value = LatestValueFromServer;
            if (value == null)
            {
                return;
            }

            // InputValue takes the raw server value, and only the control position uses the
            // clamped copy when ServerValueUnclamped. With a range of 0..10 and an unclamped
            // server value of 12, InputValue is 12 and the control sits at the law's position for
            // 10.
            SetInputValue(value.Value);
            double valueToUse = value.Value;
            if (ServerValueUnclamped)
            {
                valueToUse = valueToUse.RangeLimit(Minimum, Maximum);
            }

            SetControlPosition(ValueToControlPosition(valueToUse));
            Display(InputValue);
        }

        /// <summary>
        /// Refused while the combined InputValidity is InputInvalid; in that case no touch signal
        /// is sent and server updates keep being applied.
        /// </summary>
        public virtual void StartProcessingInput()
        {
            if (InputValidity != InputValidity.InputInvalid)
            {
                deltaPosition = 0;
                IsProcessingInput = true;
                SendTouchSense?.Invoke(true);
            }
        }

        public virtual void StopProcessingInput()
        {
            if (IsProcessingInput)
            {
                // IsProcessingInput must be cleared before ApplyLatestValueFromServer, which
                // returns early while it is set. The value applied is the last one the server sent
                // during the interaction.
                SendTouchSense?.Invoke(false);
                IsProcessingInput = false;
                ApplyLatestValueFromServer();
            }
        }

        public void Reset()
        {
            // LatestValueFromServer is cleared before Law is set to null. This way the Law setter
            // finds no value to re-map and never calls ValueToControlPosition without a law.
            LatestValueFromServer = null;
            Law = null;
            DisplayUnits = string.Empty;
        }

        /// <summary>
        /// Lock-free add and remove: read the current delegate, build the combined one, and publish
        /// it with CompareExchange only if the field still holds the delegate that was read. If
        /// another thread changed it in the meantime, the loop retries with the newer value, so no
        /// subscription is lost. The other five events use the same loop on their own fields.
        /// </summary>
        public event EventHandler MinimumChanged
        {
            add
            {
                EventHandler tmp = minimumChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler combinedHandler =
                        (EventHandler) Delegate.Combine(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref minimumChanged, combinedHandler, initialHandler);
                } while(tmp != initialHandler);
            }

            remove
            {
                EventHandler tmp = minimumChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler removedHandler =
                        (EventHandler) Delegate.Remove(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref minimumChanged, removedHandler, initialHandler);
                } while(tmp != initialHandler);
            }
        }

        /// <summary>
        /// Raised synchronously on the thread that changed the value. The null-conditional reads
        /// the field once, so a concurrent unsubscribe cannot lead to a call on null.
        /// </summary>
        protected virtual void OnMinimumChanged()
        {
            minimumChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler MaximumChanged
        {
            add
            {
                EventHandler tmp = maximumChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler combinedHandler =
                        (EventHandler) Delegate.Combine(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref maximumChanged, combinedHandler, initialHandler);
                } while(tmp != initialHandler);
            }

            remove
            {
                EventHandler tmp = maximumChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler removedHandler =
                        (EventHandler) Delegate.Remove(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref maximumChanged, removedHandler, initialHandler);
                } while(tmp != initialHandler);
            }
        }

        protected virtual void OnMaximumChanged()
        {
            maximumChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler InputValueChanged
        {
            add
            {
                EventHandler tmp = inputValueChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler combinedHandler =
                        (EventHandler) Delegate.Combine(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref inputValueChanged, combinedHandler, initialHandler);
                } while(tmp != initialHandler);
            }

            remove
            {
                EventHandler tmp = inputValueChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler removedHandler =
                        (EventHandler) Delegate.Remove(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref inputValueChanged, removedHandler, initialHandler);
                } while(tmp != initialHandler);
            }
        }

        protected virtual void OnInputValueChanged()
        {
            inputValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ControlPositionChanged
        {
            add
            {
                EventHandler tmp = controlPositionChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler combinedHandler =
                        (EventHandler) Delegate.Combine(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref controlPositionChanged, combinedHandler, initialHandler);
                } while(tmp != initialHandler);
            }

            remove
            {
                EventHandler tmp = controlPositionChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler removedHandler =
                        (EventHandler) Delegate.Remove(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref controlPositionChanged, removedHandler, initialHandler);
                } while(tmp != initialHandler);
            }
        }

        protected virtual void OnControlPositionChanged()
        {
            controlPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ZeroPositionChanged
        {
            add
            {
                EventHandler tmp = zeroPositionChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler combinedHandler =
                        (EventHandler) Delegate.Combine(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref zeroPositionChanged, combinedHandler, initialHandler);
                } while(tmp != initialHandler);
            }

            remove
            {
                EventHandler tmp = zeroPositionChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler removedHandler =
                        (EventHandler) Delegate.Remove(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref zeroPositionChanged, removedHandler, initialHandler);
                } while(tmp != initialHandler);
            }
        }

        protected virtual void OnZeroPositionChanged()
        {
            zeroPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler LawChanged
        {
            add
            {
                EventHandler tmp = lawChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler combinedHandler =
                        (EventHandler) Delegate.Combine(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref lawChanged, combinedHandler, initialHandler);
                } while(tmp != initialHandler);
            }

            remove
            {
                EventHandler tmp = lawChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = tmp;
                    EventHandler removedHandler =
                        (EventHandler) Delegate.Remove(initialHandler, value);

                    tmp = Interlocked.CompareExchange(ref lawChanged, removedHandler, initialHandler);
                } while(tmp != initialHandler);
            }
        }

        protected virtual void OnLawChanged()
        {
            lawChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnStartProcessingInputCommand(object parameter)
        {
            StartProcessingInput();
        }

        private void OnStopProcessingInputCommand(object parameter)
        {
            StopProcessingInput();
        }

        /// <summary>
        /// Parameters that are not double are ignored; a boxed int such as 5 fails the is-double
        /// test and leaves InputValue untouched.
        /// </summary>
        private void OnSetInputValueCommand(object parameter)
        {
            if (parameter is double)
            {
                InputValue = (double) parameter;
            }
        }
    }
}
