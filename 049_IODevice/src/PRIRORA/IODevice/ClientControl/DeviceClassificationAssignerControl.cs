/*
 * An assigner control named "DeviceClassification" at index 0 that holds one current
 * classification. Display updates set it to the first received classification, or to None when
 * none is received. A prepare that reports anything other than valid output resets it to None.
 * ValueChanged fires only when the stored value changes.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.ClientControl
{
    public sealed class DeviceClassificationAssignerControl : AssignerControl
    {
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("DeviceClassificationAssignerControl");

        /// <summary>
        /// Starts as None, and the setter substitutes None for null.
        /// </summary>
        private Classification currentValue = DefaultValue;

        private static Classification DefaultValue => Classification.None;

        public DeviceClassificationAssignerControl(AssignerRegularity regularity, int regular) : base("DeviceClassification", regularity, regular, 0)
        {
        }

        public Classification Value
        {
            get { return currentValue; }
            private set
            {
                // An unchanged value returns early, so listeners are not notified twice for the
                // same classification.
                if(currentValue.Equals(value))
                    return;
                currentValue = value ?? DefaultValue;
                OnValueChanged();
            }
        }

        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            EventHandler invocationList = ValueChanged;
            invocationList?.Invoke(this, EventArgs.Empty);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Any validity other than OutputValid drops the classification back to None.
            if(e.OutputValid != OutputValidity.OutputValid)
                Value = DefaultValue;
        }

        public override void Display(ValueEventArgs e)
        {
            ClassificationsValueEventArgs classArgs = e as ClassificationsValueEventArgs;
            if(classArgs == null)
            {
                traceSource.TraceEvent(
                                            TraceEventType.Warning,
                                            0, "Unexpected args: {0}", e);
                return;
            }
            Classification[] classifications = classArgs.Classifications;
            // Only the first classification is kept; extra ones are logged as a warning.
            if(classifications.Length >1)
                traceSource.TraceEvent(
                                            TraceEventType.Warning,
                                            0, "Multiple classifications received by {0}", Id);
            Value = classifications.Length == 0 ? DefaultValue : classifications[0];
        }
    }
}
