using System;
using System.Windows.Media;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Diagnostics;

using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Base class for Meter hosts which have an associated timer.
    /// Manages frequency of updating the meter.
    /// When the Meter Visual Host is visible and loaded, the
    /// meter value is read and updated.
    /// </summary>
    public abstract class MeterVisualHostInterface     // abstract
    {
        private Orientation meterOrientation;
        private bool updatesEnabled; // copy of requested updates state 
        private bool isVisible; // whether visual is visible on-screen
        private bool isLoaded; // whether visual is loaded (in the GUI visual tree)

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MeterVisualHostInterface");

        protected abstract DispatcherTimer Timer { get; } // the timer in use

        /// <summary>
        /// Taken from the timer, so Timer must not be null before any Set method is called.
        /// </summary>
        private Dispatcher LocalDispatcher
        {
            get { return Timer.Dispatcher; }
        }


        protected Orientation MeterOrientation
        {
            get { return meterOrientation; }
            set { meterOrientation = value; }
        }

        /// <summary>
        /// Update a visible flag in the parent visual.
        /// </summary>
        /// <param name="isVisible">Boolean indicating whether this visible in the GUI.</param>
        public void SetIsVisible(bool isVisible)
        {
            // Flags are changed only on the local dispatcher, so the flags and the timer
            // subscription are touched by one thread.
            InvokeOnLocalDispatcher(() =>
            {
                this.isVisible = isVisible;
                InternalEnableUpdates();
            });
        }

        /// <summary>
        /// Update a loaded flag in the parent visual - whether the visual tree has
        /// been constructed and this visual is connected to it.
        /// </summary>
        /// <param name="loaded">Boolean indicating if this is "loaded" by the
        /// parent UI Framework.</param>
        public void SetIsLoaded(bool loaded)
        {
            InvokeOnLocalDispatcher(() =>
            {
                isLoaded = loaded;
                InternalEnableUpdates();
            });
        }
            


        ///<summary>
        /// Set the meter display type (i.e. what type of meter this is, and thus
        /// which segment scale should we map to.
        /// </summary>
        /// <param name="meterDisplayType">The meter display type.</param>
        public void SetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            InvokeOnLocalDispatcher(() => { InternalSetMeterDisplayType(meterDisplayType);});
        }


        /// <summary>
        /// Sets the meter bar info which partly describes how the meter should be rendered
        /// for different scales.
        /// </summary>
        /// <param name="barInfo"></param>
        public void SetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo)
        {
            InvokeOnLocalDispatcher(()=>{InternalSetMeterBarInfo(barInfo);});
        }


        /// <summary>
        /// Set the meter dimensions at runtime.
        /// </summary>
        /// <param name="width">New width in pixels.</param>
        /// <param name="height">New height in pixels</param>
        public void SetMeterDimensions(double width, double height)
        {
            InvokeOnLocalDispatcher(() => { InternalSetMeterDimensions(width, height); });
        }
        

        /// <summary>
        /// Sets the orientation of the meter.
        /// </summary>
        /// <param name="orientation">Enum either Horiz or Vert</param>
        public void SetOrientation(Orientation orientation)
        {
            InvokeOnLocalDispatcher(() => {InternalSetOrientation(orientation);});
        }


        /// <summary>
        /// The virtual method called from SetOrientation(). Can be overriden
        /// to do more work when the orientation is set. But the parent method
        /// must be called from the child's version otherwise the orientation
        /// is not stored.
        /// </summary>
        /// <param name="orientation"></param>
        protected virtual void InternalSetOrientation(Orientation orientation)
        {
            MeterOrientation = orientation;
        }


        /// <summary>
        /// Invokes an action on the local Dispatcher (i.e. the one used by the
        /// parent UIFramework.Meters component).
        /// </summary>
        /// <param name="action">The Action to call on the Meter Dispatcher.</param>
        protected void InvokeOnLocalDispatcher(Action action)
        {
            // Exceptions are traced rather than rethrown, so one failing update cannot break the
            // dispatcher loop.
            Action guardedAction = () =>
            {
                try
                {
                    action();
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, 
                        "InvokeOnLocalDispatcher: Exception {0}", e);
                }
            };

            // Called from another thread, the action is queued and this returns before it runs.
            // Called on the dispatcher thread, it runs synchronously.
            if(!LocalDispatcher.CheckAccess())
            {
                LocalDispatcher.BeginInvoke(guardedAction);
                return;
            }

            // if we arrive here we are already on the right thread
            guardedAction();
        }

        /// <summary>
        /// Internal method to stop or start the updating of the meter.
        /// </summary>
        private void InternalEnableUpdates()
        {
            try
            {
                bool isVisualEffective = isLoaded && isVisible;

                // This check means Timer_Tick is attached at most once and never detached when it
                // is not attached.
                if(isVisualEffective == updatesEnabled)   // don't need to do anything
                {
                    return;
                }

                if(isVisualEffective)
                {
                    // The meter is initialised before subscribing, so it shows a valid value
                    // before the first tick arrives.
                    InitialiseMeterValue();
                    Timer.Tick += Timer_Tick;
                }
                else
                {
                    Timer.Tick -= Timer_Tick;
                }

                // The flag is only updated if the subscription change succeeded. If it throws, the
                // next flag change tries again.
                updatesEnabled = isVisualEffective;
            }
            catch(System.Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "InternalEnableUpdates threw {0}", e);
            }
        }

        /// <summary>
        /// This method is called on each 'tick' of the dispatcher Timer.
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="e">Event Args</param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // isVisible is checked again, so no meter update happens while the meter is
                // hidden.
                if(isVisible)
                {
                    UpdateMeter();
                }
            }
            catch(System.Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Timer_Tick threw {0}", ex);
            }
        }

        /// <summary>
        /// Each derived class must behave the same way: it gets the current
        /// meter reading and update the visual UIElement object.
        /// </summary>
        protected abstract void UpdateMeter();

        /// <summary>
        /// Used to initialise the meter to a correct level
        /// where no parameters have been sent over.
        /// </summary>
        protected abstract void InitialiseMeterValue();

        #region virtual variants to enable architecture changes to affect different meter types
        /// <summary>
        /// Internally sets the dimensions of the meter really for when the meter components are
        /// instantiated from external code.
        /// </summary>
        /// <param name="width">New width in pixels.</param>
        /// <param name="height">New height</param>
        protected abstract void InternalSetMeterDimensions(double width, double height);

        ///<summary>
        /// Internal method to set the meter display type (i.e. what type of meter this is, and thus
        /// which segment scale should we map to.
        /// </summary>
        /// <param name="meterDisplayType">The meter display type.</param>
        protected abstract void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType);

        /// <summary>
        /// Internally sets the meter bar info - this is used when the meters are instantiated
        /// from external code. In these cases the OnInitialized event is not fired, so the
        /// information is passed to the meter(s) after construction.
        /// </summary>
        /// <param name="barInfo">An array of MeterFormatConverter.SingleMeterBarInfo objects. 
        /// These each describe the colour of a single or group of meter bar segments.</param>
        protected abstract void InternalSetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo);
        #endregion
    }
}
