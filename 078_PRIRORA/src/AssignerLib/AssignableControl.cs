using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Assigner;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
   /// <summary>
   /// An abstract class that is the base class for all Assigner Controls.  Regulated behaviour
   /// is provided by the derived concrete classes.
   /// </summary>
   public abstract class AssignableControl
   {
      private static readonly TraceSource _trace = new SeverityTraceSource("AssignableControl");

      private readonly ControlId _controlId;

      public ControlId Id
      {
         get { return _controlId; }
      }

      public string Name
      {
         get { return Id.Name; }
      }

      public AssignerRegularity Regularity
      {
         get { return Id.Regularity; }
      }

      public int Regular
      {
         get { return Id.Regular; }
      }

      public int Index
      {
         get { return Id.Index; }
      }

      internal string DisplayNameAndFunction()
      {
         // The two texts end differently: the assigned case ends with "\r\n" and the unassigned
         // case with "\n".
         lock (_lockFunction)
         {

            return _function != null ? "    " + _function + "\r\n" : "    No function assigned\n";

         }
      }

      internal void SetFunction(AssignableFunction newFunction)
      {
         AssignableFunction oldFunction;
         lock (_lockFunction)
         {
            oldFunction = _function;
         }

         // The old function is read under the lock, but the lock is let go before Disconnect,
         // which takes the lock itself. The lock is then taken again to install the new function.
         if (!ReferenceEquals(oldFunction, newFunction)) // Only take action if the function has really changed!!
         {
            Disconnect();                            // Stop using the old function..

            // Callbacks are re-enabled before the new function is bound. Updates delivered during
            // ResolveNetwork can therefore reach Display and Prepare.
            _isCallbackDisabled = false;             // Install a new function that is allowed to synchronously execute your callback.
            lock (_lockFunction)
            {
               _function = newFunction;
               // This is called with _lockFunction held. newFunction must not be null here, or
               // this line throws.
               _function.ResolveNetwork(this);
            }
         }
      }

      internal void UpdateReference()
      {
         ProcessDisconnection();
      }

      protected virtual void ProcessDisconnection()
      {
      }

      /// <summary>
      /// Disconnect from any function the instance is assigned to.
      /// </summary>
      internal void Disconnect()
      {
         // ProcessDisconnection runs before callbacks are disabled and the function is cleared, so
         // an override still sees the assigned function.
         if (_function != null) ProcessDisconnection();

         // Callbacks are disabled before the function is detached. A Display or Prepare arriving
         // from then on is dropped as stale.
         _isCallbackDisabled = true;
         AssignableFunction fn = null;
         lock (_lockFunction)
         {
            if (_function != null)
            {
               fn = _function;
               _function.IncreaseFunction(this);
               _function = null;
            }
         }

         // SortForm is called on the detached function after the lock is released, so it never
         // runs under this control's lock.
         fn?.SortForm();
      }

      /// <summary>
      /// HasFunction will be true if this instance has a function assigned to it.
      /// </summary>
      internal bool HasFunction
      {
         get { return _function != null; }
      }

      /// <summary>
      /// [Motivation] 
      /// The original design of the assigner was to have all controls on panels (i.e. be an AssignerControl) which had a UI representation. 
      /// There have been cases where we'd liked to time-tag events to agents (e.g. historians) and do so without a UI. This method provides 
      /// such a mechanism without having to subvert the design for the above. The function called is identical e.g. Display
      /// </summary>
      /// <param name="e">value event argument</param>
      public virtual void Send(ValueEventArgs e)
      {
         // This is called before every send, even when no function is assigned.
         Assigner.TheAssigner.ListToolbox();

         AssignableFunction functionToUse;
         lock (_lockFunction)
         {
            functionToUse = _function;
         }

         if (functionToUse != null)
         {
            functionToUse.SaveSolution(this, e);
         }
         else
            _trace.TraceEvent(TraceEventType.Error, 0, "No function assigned to control {0}", this);
      }

      internal void TimedDisplay(ValueEventArgs e)
      {
         if (!_isCallbackDisabled)
         {
            // Don't call the method that would execute the callback of the concrete object unless we want it to.
            long Tstamp = Stopwatch.GetTimestamp();
            Display(e);
            if (_trace.Switch.ShouldTrace(TraceEventType.Warning))
            {
               // Timing is skipped for GroupSite proxies. Only the Display of local concrete
               // controls is checked against the 20 ms limit.
               if (this as GroupSite == null)
               {
                  // The time is measured from the stopwatch timestamp taken just before Display,
                  // so trace work after the call is not counted.
                  float milliseconds = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - Tstamp);
                  if (milliseconds > 20.0f) _trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Display. TOO LONG!", this, milliseconds);
               }
            }
         }
         else
         {
            // Callback has been disabled, we don't want any more messages to be dispatched to the clients.
            _trace.TraceEvent(TraceEventType.Verbose, 0, "TimedDisplay: {0} ignored a stale update.", this);
         }
      }

      internal void TimedPrepare(PrepareEventArgs e)
      {
         if (!_isCallbackDisabled)
         {
            // See notes in TimedDisplay..
            long Tstamp = Stopwatch.GetTimestamp();
            Prepare(e);
            if (_trace.Switch.ShouldTrace(TraceEventType.Warning))
            {
               if (this as GroupSite == null)
               {
                  float milliseconds = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - Tstamp);
                  if (milliseconds > 20.0f) _trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Prepare. TOO LONG!", this, milliseconds);
               }
            }
         }
         else
            _trace.TraceEvent(TraceEventType.Verbose, 0, "TimedPrepare: {0} ignored a stale update.", this);
      }

      public abstract void Display(ValueEventArgs e);

      public abstract void Prepare(PrepareEventArgs e);

      public abstract void DisplayMessage(MsgEventArgs m);

      public abstract void AllDisplayMessage(MsgEventArgs m);

      public void RefreshDisplay()
      {
         // The last value is read under the lock, but the display itself runs outside it. It is
         // dropped if callbacks are disabled.
         ValueEventArgs theLastDisplayed = null;
         lock (_lockFunction)
         {
            if (_function != null)
               theLastDisplayed = _function.LastDisplayedValue;
         }

         if (theLastDisplayed != null)
            TimedDisplay(theLastDisplayed);

      }

      public void ShowIdAndType(string preamble)
      {
         System.Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}", preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
         System.Console.WriteLine("{0}Type: {1}", preamble, GetType());
      }

      /// <summary>
      /// Outputs information about this control.
      /// </summary>
      /// <param name="preamble">
      /// A string that is written at the beginning of any lines written.  This is
      /// useful for indentation.
      /// </param>
      public virtual void Show(string preamble)
      {
         ShowIdAndType(preamble);

         // This reads _function without the lock, so it can race with SetFunction or Disconnect.
         if (_function == null)
         {
            System.Console.WriteLine("{0}No function assigned.", preamble);
         }
         else
         {
            System.Console.WriteLine("{0}Function:", preamble);
            _function.Show(preamble + "  ");
         }
      }

      /// <summary>
      /// Returns a string with information about this control.
      /// </summary>
      /// <returns>A string with information about this control.</returns>
      public override string ToString()
      {
         System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToString(), 128);
         sb.Append(" ID: ").Append(Id);
         return sb.ToString();
      }

      #region construction

      /// <summary>
      /// AssignableControl Standard Construction Path 
      /// </summary>
      /// <param name="name">Control Name</param>
      /// <param name="regularity">Regularity assigned to the control</param>
      /// <param name="regular">Regular assigned to the control</param>
      /// <param name="index">Index assigned to the control</param>
      protected AssignableControl(string name, AssignerRegularity regularity, int regular, int index) : this(new ControlId(name, regularity, regular, index))
      {
      }

      protected AssignableControl(ControlId controlId)
      {
         _controlId = controlId;
      }

      #endregion

      #region implementation

      readonly object _lockFunction = new object();
      /// <summary>
      /// This starts as true, so no callback is delivered until SetFunction installs a function.
      /// </summary>
      bool _isCallbackDisabled = true;
      AssignableFunction _function;

      #endregion
   }
}
