using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /**********************************************************************************
     Defines a class to represent an instance of an assignable function.
    */
    public abstract class AssignerFunction : AssignableFunction
    {
        /**********************************************************************************
         Simple constructor that calls base version.
        */
        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                   DisplayAs displayAs, ValueEventArgs initialValue = null,
                                   InputValidity inputValid = DefaultInputValidity, 
                                   OutputValidity outputValid = DefaultOutputValidity,
                                   DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown, LedColourType baseColour = LedColourType.NotSet,
                                   bool addFunction = true)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue,
                                  inputValid, outputValid, displayUnits, baseColour, addFunction)
        {
        }

        /**********************************************************************************
         Simple constructor that calls base version.
        */
        protected AssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null,
                                   InputValidity inputValid = DefaultInputValidity,
                                   OutputValidity outputValid = DefaultOutputValidity,
                                   DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown, LedColourType baseColour = LedColourType.NotSet,
                                   bool addFunction = true)
            : base(functionId, initialValue)
        {
            // Stored before registering so the assigner sees a fully set up function when it is
            // added.
            displayType = displayAs;
            inputValidity = inputValid;
            outputValidity = outputValid;
            units = displayUnits;
            ledBaseColour = baseColour;
            
            // add ourselves to global dynamic list
            if (addFunction)
            {
                // Registers this object from inside the constructor, before any derived
                // constructor body has run.
                Assigner.TheAssigner.AddFunction(this);
            }
        }

        /**********************************************************************************
         Convenience access to root assigner function object for debug messages etc.
        */
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerFunction");

        /**********************************************************************************
         Object to synchronise access to the set of touching surfaces.
        */
        private static readonly object touchLock = new object();

        /**********************************************************************************
         The input validity of the function.
        */
        private InputValidity inputValidity;

        /**********************************************************************************
         The output validity of the function.
        */
        private OutputValidity outputValidity;

        /**********************************************************************************
         Indicates what kind of function we are.
        */
        private readonly DisplayAs displayType;

        /**********************************************************************************
         Holds the basic colour of our LED control.
        */
        private LedColourType ledBaseColour;

        /**********************************************************************************
         Holds the units to use when displaying units.
        */
        private DisplayUnits units;

        /**********************************************************************************
         List of legends for the input values - may be null.
        */
        private string[] legendList;

        /**********************************************************************************
         List of surfaces that have touched this function - may be null.
        */
        private HashSet<short> touchingSurfaces;

        /**********************************************************************************
         Default input validity.
        */
        protected const InputValidity DefaultInputValidity = InputValidity.InputValid;

        /**********************************************************************************
         Default output validity.
        */
        protected const OutputValidity DefaultOutputValidity = OutputValidity.OutputValid;

        /**********************************************************************************
         Returns the current inpt validity.
        */
        protected InputValidity InputValid => inputValidity;

        /**********************************************************************************
         Returns the current output validity.
        */
        protected OutputValidity OutputValid => outputValidity;

        /**********************************************************************************
         Returns our base colour.
        */
        protected LedColourType BaseColour => ledBaseColour;

        /**********************************************************************************
         Show data.
        */
        public override void Show(string preamble)
        {
            base.Show(preamble);

            Console.WriteLine("{0}Input valid: {1}", preamble, inputValidity);
            Console.WriteLine("{0}Output valid: {1}", preamble, outputValidity);
            Console.WriteLine("{0}Display as: {1}", preamble, displayType);
            Console.WriteLine("{0}Base colour: {1}", preamble, ledBaseColour);
            Console.WriteLine("{0}Display units: {1}", preamble, units);

            if (legendList != null)
            {
                // Legends are printed space-separated.
                Console.WriteLine("{0}Legends: [{1}]", preamble, legendList.AsString(false, true, " "));
            }
            else
            {
                Console.WriteLine("{0}No legends.", preamble);
            }

            if (touchingSurfaces != null)
            {
                Console.WriteLine("{0}Touched by: [{1}]", preamble, PrepareEventArgs.TouchedByDiagString(touchingSurfaces));
            }
            else
            {
                Console.WriteLine("{0}Not touched.", preamble);
            }
        }

        /**********************************************************************************
         Called when the input validity has changed, so derived classes can react to it.
        */
        protected virtual void OnInputValidityChanged(InputValidity newInputValidity)
        {
        }

        /**********************************************************************************
         Add a legend to the end of the list of legends for the input value.
        */
        public void AddLegend(string legend)
        {
            if (legendList == null)
            {
                // Each add copies the array, so building a long list one legend at a time costs
                // quadratic time.
                legendList = new[] { legend };
            }
            else
            {
                List<string> working = new List<string>(legendList) { legend };
                legendList = working.ToArray();
            }
        }

        /**********************************************************************************
         Add the given legends to the end of the current list.
        */
        public void AddLegends(string[] legends)
        {
            if (legendList == null)
            {
                // Keeps the caller's array rather than a copy, so later changes to that array show
                // up in the legends.
                legendList = legends;
            }
            else
            {
                // A null argument throws here once a list exists, but is accepted as the whole
                // list when none does.
                legendList = legendList.Concat(legends).ToArray();
            }
        }

        /**********************************************************************************
         Replaces the list of legends with a new list.
        */
        public void ReplaceLegends(string[] newLegends, bool prepareAgain = true)
        {
            // A null list clears the legends.
            legendList = newLegends;

            if (prepareAgain)
            {
                PrepareAgain();
            }
        }

        /**********************************************************************************
         Sets signalling validity.
         Returns false if the arguments do not cause a change. Returns true if the arguments
         cause a change.
        */
        public virtual bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            bool result = false;

            if (validity != inputValidity)
            {
                inputValidity = validity;
                if (prepareAgain)
                {
                    // Re-prepares before the change callback, so derived code already sees
                    // controls holding the new validity.
                    PrepareAgain();
                }
                result = true;
                // Only raised when the value really changes.
                OnInputValidityChanged(inputValidity);
            }

            return result;
        }

        /**********************************************************************************
         Sets signalling validity.
         Returns false if the arguments do not cause a change. Returns true if the arguments
         cause a change.
        */
        public virtual bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            bool result = false;

            if (validity != outputValidity)
            {
                outputValidity = validity;
                // Unlike input validity, there is no change callback for output.
                if (prepareAgain)
                {
                    PrepareAgain();
                }
                result = true;
            }

            return result;
        }

        /**********************************************************************************
         Sets the units to use when displaying values.
        */
        public void SetDisplayUnits(DisplayUnits displayUnits, bool prepareAgain = true)
        {
            if (displayUnits != units)
            {
                units = displayUnits;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        /**********************************************************************************
         Sets the basic colour of our LED control.
        */
        public void SetBaseColour(LedColourType baseColour, bool prepareAgain = true)
        {
            if (baseColour != ledBaseColour)
            {
                ledBaseColour = baseColour;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        /**********************************************************************************
         Targets the prepare data using the data contained in our members
        */
        protected override void CollatePrepareData()
        {
            // allocate new prepare data if we don't have any yet
            if (PrepareData == null)
            {
                // Kept and reused once created, so the same object is updated on each re-prepare.
                PrepareData = new PrepareEventArgs();
            }

            // copy our prepare data from our member values
            PrepareData.InputValid = inputValidity;
            PrepareData.OutputValid = outputValidity;
            PrepareData.DisplayAs = displayType;
            PrepareData.DisplayUnits = units;
            PrepareData.Legends = legendList;
            PrepareData.BaseColour = ledBaseColour;

            // protect access to the touched by member
            lock (touchLock)
            {
                // A copy is taken so the set sent to controls cannot change while touches update
                // the live set.
                PrepareData.TouchedBy = touchingSurfaces != null ? new HashSet<short>(touchingSurfaces) : null;
            }
        }

        /**********************************************************************************
         Called just before sending the prepare data, to allow derived classes to check it
         over and make sure it's correct.
        */
        protected override void CheckPrepare()
        {
            // check that the prepare data at least has valid validities
            if ((PrepareData.InputValid == InputValidity.InputValidUnknown) || (PrepareData.OutputValid == OutputValidity.OutputValidUnknown))
            {
                // Undefined values mean a derived override skipped the base collation, so the data
                // would reach controls half built.
                throw new InvalidOperationException("Prepare data has not been correctly collated! "
                                                    + "Has a derived class's CollatePrepareData not called the base class CollatePrepareData?");
            }
        }

        /**********************************************************************************
         Collate the prepare data again and send it to all connected controls.
        */
        private void PrepareAgainInternal(PrepareDisplayAction displayAction)
        {
            // check we've got data, otherwise there's no point re-preparing!
            if (PrepareData != null)
            {
                // force derived class to set up data again!
                CollatePrepareData();

                // double-check for the derived class
                CheckPrepare();

                // pass us as argument so derived classes can access our objects
                PrepareAllControls(displayAction);
            }
        }

        /**********************************************************************************
         Re-copy and send the prepare data to all currently connected controls.
        */
        public void PrepareAgain()
        {
            PrepareAgainInternal(PrepareDisplayAction.CallDisplay);
        }

        /**********************************************************************************
         Re-copy and send the prepare data to all currently connected controls - but tell them not to refresh themselves.
        */
        public void PrepareAgainNoDisplay()
        {
            PrepareAgainInternal(PrepareDisplayAction.DontCallDisplay);
        }

        /**********************************************************************************
         Process a change of touch activity.
         Returns true if this is the first touch for this function. No information is
         available about the first detach.
        */
        private bool UpdateTouchingSurfaces(ValueEventArgs value)
        {
            // False for unknown or wrong event types too, so those never trigger a re-prepare.
            bool result = false;

            // make sure we've got the valid event type
            if (value is TouchValueEventArgs touch)
            {
                if (touch.TouchValue == TouchEventType.TouchOn)
                {
                    lock (touchLock)
                    {
                        // add the surface to our set if there is no set yet
                        if (touchingSurfaces == null)
                        {
                            touchingSurfaces = new HashSet<short>();
                        }

                        // update the set (surface might be invalid - but calculate the response)
                        result = touchingSurfaces.Add(touch.SurfaceId);
                    }
                }
                else if (touch.TouchValue == TouchEventType.TouchOff)
                {
                    lock (touchLock)
                    {
                        // don't create a set if there is no set - it may have been invalid when attached
                        if (touchingSurfaces != null)
                        {
                            // update the set (surface might not be able to attach if it was invalid)
                            result = touchingSurfaces.Remove(touch.SurfaceId);

                            // if we've removed the last member, destroy the set
                            if (touchingSurfaces.Count == 0)
                            {
                                // Set back to null so Touched reports false once every surface has
                                // detached.
                                touchingSurfaces = null;
                            }
                        }
                    }
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Unknown touch value {0}", touch.TouchValue);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Failed to process touch.");
            }

            return result;
        }

        /**********************************************************************************
         Returns true if the function has been touched.
        */
        public bool Touched => touchingSurfaces != null;

        /**********************************************************************************
         Returns true if the function had been touched from the given surface.
        */
        public bool TouchedBy(SurfaceId surfaceId)
        {
            // make sure nobody updates the touching surfaces at the same time
            lock (touchLock)
            {
                // The surface ID is narrowed to short to match how touches are stored.
                return (touchingSurfaces != null) && (touchingSurfaces.Contains((short)surfaceId));
            }
        }

        /**********************************************************************************
         Returns a set of surface IDs that have touched this function, or null if no surfaces
         have touched it.
        */
        public HashSet<short> TouchedBy()
        {
            // make sure nobody updates the touching surfaces at the same time
            lock (touchLock)
            {
                if (touchingSurfaces == null)
                {
                    return null;
                }

                // return a copy so the function can't be changed externally
                return new HashSet<short>(touchingSurfaces);
            }
        }

        /**********************************************************************************
         Resets the touched by member in the given prepare data set.
        */
        public static void ResetTouch(PrepareEventArgs prepareData)
        {
            prepareData.TouchedBy = null;
        }

        /**********************************************************************************
         Receive input data.
        */
        internal override void CopyFunction(AssignableControl control, ValueEventArgs value)
        {
            // check it's a touch event
            bool isTouch = value is TouchValueEventArgs;

            // refuse to communicate unless our input validity is on - unless it's a touch message
            // as our display is allowed to remain out of sync with our assigned function
            if ((inputValidity == InputValidity.InputValid) | isTouch)
            {
                // Timing covers the touch re-prepare and the base handling, including display
                // updates.
                long processStart = Stopwatch.GetTimestamp();

                // update our touched by process
                if (isTouch && UpdateTouchingSurfaces(value))
                {
                    // if it's the first touch for this function, reprepare
                    PrepareAgainInternal(PrepareDisplayAction.CallDisplay);
                }

                // pass to base to check prepare etc
                base.CopyFunction(control, value);

                // take note of processing time
                float ms = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - processStart);

                // see if most of the processing time was spent updating the display
                if (ms > 20)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Input. TOO LONG!", this, ms);
                }
            }
        }
    }
}
