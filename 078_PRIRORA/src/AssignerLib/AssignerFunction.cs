/*
 * Base for assignable functions that describe how they should be shown (display kind, units,
 * legends, base colour, validity) and which surfaces are touching them. Setters store a new value
 * and, unless told otherwise, call PrepareAgain, which rebuilds PrepareData through
 * CollatePrepareData, checks it and pushes it to all controls. SaveSolution is the input path:
 * touch events update the touchedBy set and re-prepare when it changes, then the value goes on to
 * the base class. Touch state is guarded by one lock shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public abstract class AssignerFunction : AssignableFunction
    {
        protected const InputValidity DefaultInputValidity = InputValidity.Valid;
        protected const OutputValidity DefaultOutputValidity = OutputValidity.Valid;

        /// <summary>
        /// Static, so touch updates on all functions are serialized through this one lock.
        /// </summary>
        private static readonly object touchLock = new object();
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerFunction");

        private InputValidity inputValid;
        private OutputValidity outputValid;
        private readonly DisplayAs displayAs;
        private LedColourType baseColour;
        private DisplayUnits displayUnits;
        private string[] legends;
        /// <summary>
        /// Surface ids currently touching; null rather than empty when no surface is touching,
        /// which Touched relies on.
        /// </summary>
        private HashSet<short> touchedBy;

        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, ValueEventArgs initialValue = null, InputValidity inputValid = DefaultInputValidity,
            OutputValidity outputValid = DefaultOutputValidity, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.DefaultColour, bool addFunction = true)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, outputValid,
                displayUnits, baseColour, addFunction)
        {
        }

        protected AssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null,
            InputValidity inputValid = DefaultInputValidity, OutputValidity outputValid = DefaultOutputValidity,
            DisplayUnits displayUnits = DisplayUnits.None, LedColourType baseColour = LedColourType.DefaultColour,
            bool addFunction = true)
            : base(functionId, initialValue)
        {
            this.displayAs = displayAs;
            this.inputValid = inputValid;
            this.outputValid = outputValid;
            this.displayUnits = displayUnits;
            this.baseColour = baseColour;
            // Passing false skips registering with Assigner.TheAssigner.
            if (addFunction)
            {
                Assigner.TheAssigner.AddSelection(this);
            }
        }

        protected InputValidity InputValid
        {
            get { return inputValid; }
        }

        protected OutputValidity OutputValid
        {
            get { return outputValid; }
        }

        protected LedColourType BaseColour
        {
            get { return baseColour; }
        }

        public bool Touched
        {
            // True while at least one surface touches, since the set is nulled when its last
            // member is removed.
            get { return touchedBy != null; }
        }

        /// <summary>
        /// Dumps info about the object to the console (debug info).
        /// </summary>
        public override void Show(string preamble)
        {
            base.Show(preamble);

            Console.WriteLine("{0}Input valid: {1}", preamble, inputValid);
            Console.WriteLine("{0}Output valid: {1}", preamble, outputValid);
            Console.WriteLine("{0}Display as: {1}", preamble, displayAs);
            Console.WriteLine("{0}Base colour: {1}", preamble, baseColour);
            Console.WriteLine("{0}Display units: {1}", preamble, displayUnits);

            if (legends != null)
            {
                Console.WriteLine("{0}Legends: [{1}]", preamble, legends.AsString(false, true, " "));
            }
            else
            {
                Console.WriteLine("{0}No legends.", preamble);
            }

            if (touchedBy != null)
            {
                Console.WriteLine("{0}Touched by: [{1}]", preamble, PrepareEventArgs.TouchedByDiagString(touchedBy));
            }
            else
            {
                Console.WriteLine("{0}Not touched.", preamble);
            }
        }

        protected virtual void OnInputValidityChanged(InputValidity newInputValidity)
        {
        }

        public void AddLegend(string legend)
        {
            if (legends == null)
            {
                legends = new[] { legend };
            }
            else
            {
                // Each call builds a new array, so earlier arrays handed out through PrepareData
                // are not altered.
                var newLegends = new List<string>(legends) { legend };
                legends = newLegends.ToArray();
            }
        }

        public void AddLegends(string[] legends)
        {
            if (this.legends == null)
            {
                // The caller's array is stored as is, not copied, so later changes to it show up
                // here.
                this.legends = legends;
            }
            else
            {
                // Concat builds a new array; a null argument here throws ArgumentNullException.
                this.legends = this.legends.Concat(legends).ToArray();
            }
        }

        public void ReplaceLegends(string[] newLegends, bool prepareAgain = true)
        {
            // Stored without copying; a null array clears the legends.
            legends = newLegends;
            if (prepareAgain)
            {
                PrepareAgain();
            }
        }

        public virtual bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            var rval = false;
            // Returns true only on an actual change; setting the same value does nothing and skips
            // the hook.
            if (validity != inputValid)
            {
                inputValid = validity;
                if (prepareAgain)
                {
                    PrepareAgain();
                }

                rval = true;
                // The hook runs after any re-prepare, so it sees data already sent to controls.
                OnInputValidityChanged(inputValid);
            }

            return rval;
        }

        public virtual bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            var rval = false;
            // Same pattern as SetInputValidity, without a change hook.
            if (validity != outputValid)
            {
                outputValid = validity;
                if (prepareAgain)
                {
                    PrepareAgain();
                }

                rval = true;
            }

            return rval;
        }

        /// <summary>
        /// Callers that set several properties can pass false and call PrepareAgain once at the
        /// end.
        /// </summary>
        public void SetDisplayUnits(DisplayUnits displayUnits, bool prepareAgain = true)
        {
            if (displayUnits != this.displayUnits)
            {
                this.displayUnits = displayUnits;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        public void SetBaseColour(LedColourType baseColour, bool prepareAgain = true)
        {
            if (baseColour != this.baseColour)
            {
                this.baseColour = baseColour;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        protected override void CollatePrepareData()
        {
            // Creates plain PrepareEventArgs only when none exists, so a derived class can first
            // install its own subtype and then call this; IntAssignerFunction does so.
            if (PrepareData == null)
            {
                PrepareData = new PrepareEventArgs();
            }

            PrepareData.InputValid = inputValid;
            PrepareData.OutputValid = outputValid;
            PrepareData.DisplayAs = displayAs;
            PrepareData.DisplayUnits = displayUnits;
            PrepareData.Legends = legends;
            PrepareData.BaseColour = baseColour;
            lock (touchLock)
            {
                // The touch set is copied under the lock so later touches do not change data
                // already collated.
                PrepareData.TouchedBy = touchedBy != null ? new HashSet<short>(touchedBy) : null;
            }
        }

        protected override void CheckPrepare()
        {
            // A value of Unknown here means the fields set by the base CollatePrepareData are
            // missing.
            if (PrepareData.InputValid == InputValidity.Unknown || PrepareData.OutputValid == OutputValidity.Unknown)
            {
                throw new InvalidOperationException(
                    "Prepare data has not been correctly collated! Has a derived class's CollatePrepareData not called the base class CollatePrepareData?");
            }
        }

        private void Prepare(PrepareDisplayAction displayAction)
        {
            // Nothing is prepared or sent while PrepareData is still null.
            if (PrepareData != null)
            {
                CollatePrepareData();
                CheckPrepare();
                PrepareAllControls(displayAction);
            }
        }

        public void PrepareAgain()
        {
            Prepare(PrepareDisplayAction.CallDisplay);
        }

        /// <summary>
        /// PrepareAgain and PrepareAgainNoDisplay differ only in the display action passed to
        /// Prepare.
        /// </summary>
        public void PrepareAgainNoDisplay()
        {
            Prepare(PrepareDisplayAction.DontCallDisplay);
        }

        private bool ProcessTouch(ValueEventArgs value)
        {
            var changed = false;
            TouchValueEventArgs touchValue;

            if ((touchValue = value as TouchValueEventArgs) != null)
            {
                if (touchValue.TouchValue == TouchEventType.Touch)
                {
                    lock (touchLock)
                    {
                        if (touchedBy == null)
                        {
                            touchedBy = new HashSet<short>();
                        }

                        // HashSet.Add returns false for a surface already present, so a repeated
                        // Touch reports no change; e.g. Touch from 3 gives {3} and true, a second
                        // Touch from 3 gives false.
                        changed = touchedBy.Add(touchValue.SurfaceId);
                    }
                }
                else if (touchValue.TouchValue == TouchEventType.Release)
                {
                    lock (touchLock)
                    {
                        if (touchedBy != null)
                        {
                            changed = touchedBy.Remove(touchValue.SurfaceId);
                            // Dropping the empty set makes Touched false again; e.g. {3} then
                            // Release from 3 gives null and true, while Release from 5 gives false
                            // and keeps {3}.
                            if (touchedBy.Count == 0)
                            {
                                touchedBy = null;
                            }
                        }
                    }
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Unknown touch value {0}",
                        touchValue.TouchValue);
                }
            }
            else
            {
                // Reached only if called with a non-touch value; SaveSolution calls this only for
                // touch values.
                trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Failed to process touch.");
            }

            return changed;
        }

        public bool TouchedBy(SurfaceId surfaceId)
        {
            lock (touchLock)
            {
                // The SurfaceId is cast to short to match the stored ids.
                return touchedBy != null && touchedBy.Contains((short)surfaceId);
            }
        }

        public HashSet<short> TouchedBy()
        {
            lock (touchLock)
            {
                // Returns a copy, or null when untouched, so callers cannot alter the live set.
                return touchedBy == null ? null : new HashSet<short>(touchedBy);
            }
        }

        public static void ResetTouch(PrepareEventArgs prepareData)
        {
            // Clears touches only in the given prepare data, not the live touchedBy set;
            // PaneFactory uses this after collating.
            prepareData.TouchedBy = null;
        }

        internal override void SaveSolution(AssignableControl control, ValueEventArgs value)
        {
            var isTouch = value is TouchValueEventArgs;
            // Touch events pass even while input is invalid, so display-only functions still track
            // touches; other values are dropped unless input is Valid.
            if (inputValid == InputValidity.Valid || isTouch)
            {
                var start = Stopwatch.GetTimestamp();

                if (isTouch && ProcessTouch(value))
                {
                    // Re-prepare only when the touch set changed, so repeated touches from one
                    // surface do not resend.
                    Prepare(PrepareDisplayAction.CallDisplay);
                }

                base.SaveSolution(control, value);

                var elapsed =
                    StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - start);
                // Warns when processing, including any re-prepare and the base call, takes over 20
                // ms.
                if (elapsed > 20f)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Input. TOO LONG!", this,
                        elapsed);
                }
            }
        }
    }
}
