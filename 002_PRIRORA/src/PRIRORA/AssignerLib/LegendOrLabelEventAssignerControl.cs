/*
 * Turns prepare and display updates into LegendOrLabelChanged text events. When the latest prepare
 * args carry a display strategy (any DisplayAs other than DisplayAsNothing), the text is a legend
 * taken from those args, capped by MaxLegendLength when one is set. Without a strategy, the text
 * is the value's text when output is valid, and empty otherwise. Display depends on the prepEvArgs
 * saved by Prepare, so the order of the two calls decides what is shown.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class LegendOrLabelEventAssignerControl : EventAssignerControl
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("LegendOrLabelEventAssignerControl", SourceLevels.Warning);

        /// <summary>
        /// A null maxLegendLength means no cap, and LongestLegend is used instead of
        /// LegendNotLongerThan.
        /// </summary>
        public LegendOrLabelEventAssignerControl(ControlId controlId, int? maxLegendLength = null) : base(controlId) { maximumLegendLength = maxLegendLength; }
        public LegendOrLabelEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index, int? maxLegendLength = null) : this(new ControlId(name, regularity, regular, index), maxLegendLength) { }

        /// <summary>Event that triggers when Legend or Label Changes.</summary>
        public event EventHandler<TextValueEventArgs> LegendOrLabelChanged;

        /// <summary>Property to Get/Set Maximum Length of Legend that gets interpreted.</summary>
        public int? MaxLegendLength
        {
            get => maximumLegendLength;
            set
            {
                maximumLegendLength = value;
                // The field is read once into a local, so the check and the send use the same
                // args. Changing the length resends the legend at once only when a strategy is
                // active; otherwise nothing is raised until the next update.
                var args = prepEvArgs;
                if (HasDisplayStrategy(args))
                    SendLegendFromPrepare(args);
            }
        }

        /// <summary>  /// <seealso cref="AssignerControl.Send(ValueEventArgs)"/> </summary>
        public sealed override void Send(ValueEventArgs e) { base.Send(e); }

        /// <summary>  /// <seealso cref="AssignerControl.Display(ValueEventArgs)"/> </summary>
        public override void Display(ValueEventArgs e)
        {
            // The base call raises DisplayChanged first, so subscribers there see the value before
            // the legend event fires.
            base.Display(e);
            // With a display strategy, the legend text comes from the prepare args, not from
            // values. Otherwise the value text is shown. Before any Prepare, prepEvArgs is null
            // and the output counts as not valid.
            if (!HasDisplayStrategy(prepEvArgs))
            {
                var text = string.Empty;
                if (prepEvArgs?.OutputValid == OutputValidity.OutputValid)
                {
                    // A non-text value on valid output logs an error and still raises an empty
                    // string, so the old text is cleared rather than kept.
                    if (e is TextValueEventArgs tvea)
                        text = tvea.TxtValue;
                    else
                        TraceSource.TraceEvent(TraceEventType.Error, "Display requires Text Value, received {0}", e.GetType());
                }
                RaiseLegendOrLabelChanged(text);
            }
        }

        /// <summary>  /// <seealso cref="AssignerControl.Prepare(PrepareEventArgs)"/> </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            prepEvArgs = e;
            // A strategy sends the legend. No strategy with invalid output clears the text. No
            // strategy with valid output raises nothing and leaves the next Display to supply the
            // text.
            if (HasDisplayStrategy(e))
                SendLegendFromPrepare(e);
            else if (e.OutputValid != OutputValidity.OutputValid)
                RaiseLegendOrLabelChanged(String.Empty);
        }

        private PrepareEventArgs prepEvArgs;
        private int? maximumLegendLength;
        private bool HasDisplayStrategy(PrepareEventArgs evArgs) { return evArgs != null && evArgs.DisplayAs != DisplayAs.DisplayAsNothing; }
        private void SendLegendFromPrepare(PrepareEventArgs evArgs)
        {
            // For example, a cap of 8 sends whatever LegendNotLongerThan(8) returns for these
            // args.
            if (maximumLegendLength != null)
                RaiseLegendOrLabelChanged(evArgs.LegendNotLongerThan(maximumLegendLength.Value));
            else
                RaiseLegendOrLabelChanged(evArgs.LongestLegend());
        }

        /// <summary>
        /// Each raise wraps the text in a new TextValueEventArgs.
        /// </summary>
        private void RaiseLegendOrLabelChanged(string txt) { RaiseLegendOrLabelChanged(new TextValueEventArgs(txt)); }
        private void RaiseLegendOrLabelChanged(TextValueEventArgs txt) { LegendOrLabelChanged?.Invoke(this, txt); }

    }
}
