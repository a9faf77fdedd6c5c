using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;

using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Represents a function that can have a <see cref="AssignableControl"/> applied to it. This would typically be a
	/// pump or heater or any other simple control invocation of <see cref="PRIRORA.NetworkTypes"/>.
	/// </summary>
	/// <remarks>
	/// An instance of this class represents a specific function (or pump or button or whatever). That function is 
	/// controlled by applying one of the <see cref="AssignableControl"/> instances to it. Multiple instances can be,
	/// and usually are, applied to the same function at the same time. In that case the instances share the control
	/// and all receive notifications of any changes in the function's state, which the instance will typically
	/// display in some way.
	/// (The instance, but not the control, will have a pump LED displaying its ON or OFF state.)
	/// When a control is added to a function that the function needs to know how to sort out preparing for display.
	/// Because the controlling computer can be completely separate (and usually is), the information that defines
	/// how a control is displayed has to be potentially shared. We do this by having some information that is common
	/// to all controls bound to that control to be kept in the fucntion. The controls take that information and then
	/// alter it, if they need to, before displaying it. Because there are so many of them, and because GC can be an issue
	/// we also keed some other default information - if a control wants to use the default then it just passes a null
	/// back to the function.
	/// <para/>
	/// Writing derived classes from this one represents one of the main areas of complexity in the whole system. Pretty
	/// well all of the essential points are covered by the <see cref="AssignerFunction"/> classes so if you are working
	/// with those you should be OK. However if you want to dig deeper then the facilities of this class, existing as they
	/// do at the bottom of the stack, become more important.
	/// <para/>
	/// One key action of this class is co-ordinating the prepation information and the sending of information to the displays.
	/// It does this by keeping the preparation information in the function, which is the bottom of the stack and hence in
	/// the same program "space" in the Assigner as the physical pump or pressure sensor or whatever.
	/// </remarks>
	public abstract class AssignableFunction
    {
		// Static stuff
		private static readonly ValueEventArgs noValueEventArgs = new ValueEventArgs();
		/// <summary>
		/// One lock shared by every function instance guards each control list and each
		/// pending-update counter. Holding it in one function blocks list changes in all the
		/// others.
		/// </summary>
		private static readonly object instancesSyncObject = new object();
		/// <summary>
		/// A static set shared by all functions. Members are never shown by the one-shot console
		/// dump in SaveSolution. It is a HashSet, so excluding the same function twice has no
		/// further effect.
		/// </summary>
		private static readonly HashSet<AssignableFunction> functionsExcludedFromLastShownToBeTerminalCommand = new HashSet<AssignableFunction>();
		private static readonly SeverityTraceSource Log = new SeverityTraceSource("AssignableFunction");
		/// <summary>
		/// One-shot flag. It is set through ToggleQueue and cleared by the first function that is
		/// not excluded and then receives an input value.
		/// </summary>
		private static bool sendLastToTerminal;
		/// <summary>
		/// The function that last did the one-shot dump. It stays null until one has happened.
		/// </summary>
		private static AssignableFunction sendLastToTerminalFunction;

		/// <summary>
		/// The FunctionId is the unchanging identifier for this Assignable Function type.
		/// More than one instance of an AssignableFunction callss could be created with the same ID, 
		/// ideally with only one in use at a time.
		/// </summary>
		private readonly FunctionId id;
		/// <summary>
		/// Created on the first attach and left null until then. Code reading it must treat null
		/// the same as an empty list.
		/// </summary>
		private List<AssignableControl> assignableControls;
		/// <summary>
		/// The last value sent to the displays. A control attached later is brought up to date with
		/// this value.
		/// </summary>
		private ValueEventArgs lastDisplayedValue;
		/// <summary>
		/// The number of control snapshots still being walked. SortForm waits for it to reach zero.
		/// It is a byte, so it holds 0 to 255.
		/// </summary>
		private byte pendingUpdateCount;
		/// <summary>
		/// Display settings shared by every control attached to this function. They stay null until
		/// CollatePrepareData builds them.
		/// </summary>
		private PrepareEventArgs prepareData;
		/// <summary>
		/// The control that most recently sent input. SendMessage goes only to this control.
		/// </summary>
		private AssignableControl lastControl;
		
		/// <summary>
		/// Constructor to call when you are not using the enumerator pattern.
		/// </summary>
		/// <param name="name">The name given by the hard code in this instantiation.</param>
		/// <param name="regularity">What type of function this is - effectively which part of the assignable table it is in.</param>
		/// <param name="regular"></param>
		/// <param name="index"></param>
		/// <param name="initializeValue"></param>
		protected AssignableFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initializeValue)
			: this(new FunctionId(name, regularity, regular, index), initializeValue)
		{

		}

		/// <summary>
		/// Constructor to call when we are using the enumerator pattern.
		/// </summary>
		/// <param name="functionId"></param>
		/// <param name="initializeValue"></param>
        protected AssignableFunction(FunctionId functionId, ValueEventArgs initializeValue)
        {
			// The id is fixed for the life of the instance. Name, Regularity, Regular and Index
			// are all read through it.
			this.id = functionId;
            // There is no list until a control attaches. This saves an allocation for functions
            // that are never displayed.
            assignableControls = null;
            // This value can be null. In that case newly attached controls get the prepare data
            // but no display call until a value is sent.
            lastDisplayedValue = initializeValue;
        }

		#region Properties
		/// <summary>
		/// Public righter of internal variable noValueEventArgs.
		/// </summary>
		public static ValueEventArgs NoValueEventArgs
		{
			get { return noValueEventArgs; }
		}

		/// <summary>	
		/// Gets the id of this <see cref="AssignableFunction"/> - see that class for more details.
		/// </summary>
		public FunctionId Id
		{
			get { return id; }
		}

		/// <summary>
		/// The name given in the hard coding inthe system, normally a piece of plain text, sometimes with underscores for spaces.
		/// </summary>
		public string Name
		{
			get { return Id.Name; }
		}

		/// <summary>
		/// Which of the main "areas" of the configuration the function sits in.
		/// </summary>
		public AssignerRegularity Regularity
		{
			get { return Id.Regularity;}
		}

		/// <summary>
		/// Which "concentrator" the function belongs with. These are the slaves attached to the comms buses of the system. 
		/// Currently there are two possible - 0 for functions directly connected to the system and 1 for the Module in the 
		/// lonesome tank 71.
		/// </summary>
		public int Regular
		{
			get { return Id.Regular; }
		}

		/// <summary>
		/// With some regularities it is acceptable to have more than one function, typically they are labelled 0, 1, 2...
		/// </summary>
		public int Index
		{
			get { return Id.Index; }
		}

		/// <summary>
		/// The <see cref="PrepareEventArgs"/> that tells the <see cref="AssignableControl"/> how to display the <see cref="ValueEventArgs"/>
		/// that this function generates.
		/// There will be a derived version of <see cref="PrepareEventArgs"/> for each derivation of ValueEventArgs.
		/// </summary>
		protected PrepareEventArgs PrepareData
		{
			get { return prepareData; }
			set { prepareData = value; }
		}

		/// <summary>
		/// The control that was most recently connected to this function. If in the future it happens that more than one control can only be
		/// connected to one function at a time then they will need to share this.
		/// </summary>
		private AssignableControl LastControl
		{
			get { return lastControl; }
			set { lastControl = value; }
		}

		/// <summary>
		/// The value most recently sent to the displays.
		/// </summary>
		public ValueEventArgs LastDisplayedValue
		{
			get { return lastDisplayedValue; }
		}
		#endregion Properties
		/// <summary>
		/// When set to true the next function to receive an input value is shown on the console.
		/// </summary>
		internal static bool ToggleQueue
		{
			set { sendLastToTerminal = value; }
		}

		/// <summary>
		/// Exclude this function from being shown on the console when it receives an input value.
		/// </summary>
		public void ExcludeFromTouchTerminalCommand()
		{
			// Adds this instance to the shared exclusion set. It affects only the one-shot dump in
			// SaveSolution.
			functionsExcludedFromLastShownToBeTerminalCommand.Add(this);
		}

		/// <summary>
		/// Tell the object that the last one created must not be confused with the one that was then most recently
		/// configured into the displays and which should be displayed by <see cref="Show(string)"/>.
		/// </summary>
		public static void ExcludeLastShownFromTouchTerminalCommand()
		{
			// Console output only. No log entry is written.
			Console.WriteLine("Adding last function shown to untouchables....");
			// Adds whichever function did the last one-shot dump. If none has happened yet, a null
			// entry goes into the set.
			functionsExcludedFromLastShownToBeTerminalCommand.Add(sendLastToTerminalFunction);
		}

		/// <summary>
		/// Displays the object's ID.
		/// </summary>
		/// <param name="preamble">What to write before what we are going to write, usually spaces for indenting.</param>
		public void ShowIdAndType(string preamble)
		{
			// The id fields are printed one by one rather than through FunctionId's own string
			// form.
			Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}",
				preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
			Console.WriteLine("{0}Type: {1}", preamble, GetType());
		}

		/// <summary>
		/// Shortcut to show the status of one single function to the console
		/// </summary>
		/// <param name="preamble">What to write before we print, typically spaces for indenting.</param>
		public virtual void Show(string preamble)
		{
			ShowAssignableFunction(preamble);
		}

		/// <summary>
		/// Returns a string containing a list of <see cref="AssignableControl"/> instances bound to this one.
		/// </summary>
		/// <returns></returns>
		public string GetAssignedControlsString()
		{
			string result = string.Empty;
			// This snapshot raises pendingUpdateCount, so the finally block below must release it
			// on every path.
			IEnumerable<AssignableControl> assignableToControlsSnapshots = TakeControlsSnapshot();
			if (assignableToControlsSnapshots != null)
			{
				try
				{
					// ToList is called on the copy, not on the live list. Attaching or detaching
					// during the walk does not change the output.
					List<AssignableControl> controlsSnapshot = assignableToControlsSnapshots.ToList();
					if (controlsSnapshot.Count > 0)
					{
						// Builds a list such as "(A), (B), (C)". An empty accumulator starts the
						// first entry without a leading comma.
						result = controlsSnapshot.
							Select(ctrl => ctrl.Id).
							Aggregate(string.Empty,
								(current, controlId) =>
									string.IsNullOrEmpty(current)
									? string.Format("({0})", controlId)
									: string.Format("{0}, ({1})", current, controlId));
					}
				}
				finally
				{
					// Always balances the count raised by TakeControlsSnapshot, even when building
					// the string throws.
					ReleaseControlsSnapshot();
				}
			}
			return result;
		}
		
		/// <summary>
		/// Show all the acitivities that have been applied to this assignable function
		/// </summary>
		protected void ShowAssignableFunction(string preamble)
		{
			ShowIdAndType(preamble);
			// Identity and control state
			if (assignableControls != null && assignableControls.Count > 0)
			{
				Console.WriteLine("{0}Connected controls:", preamble);
				// Each control is printed on its own line under a deeper indent. The most recent
				// input sender is marked "->".
				Console.Write("{0}", SelectPage(preamble + "  "));
			}
			else
			{
				Console.WriteLine("{0}No controls connected.", preamble);
			}
			if (PrepareData != null)
			{
				Console.WriteLine("{0}Prepare data:", preamble);
				Console.WriteLine("{0}  {1}", preamble, PrepareData);
			}
			else
			{
				// Null here usually means no control has attached while FunctionReady returned
				// true.
				Console.WriteLine("{0}No prepare data - never prepared?", preamble);
			}
			if (LastDisplayedValue != null)
			{
				Console.WriteLine("{0}Last displayed value:", preamble);
				Console.WriteLine("{0}  {1}", preamble, LastDisplayedValue);
			}
			else
			{
				Console.WriteLine("{0}No last displayed value.", preamble);
			}
		}

		/// <summary>
		/// Create a snapshot of the controls we are attached to, but just the controls, not the function.
		/// </summary>
		/// <returns>The controls.</returns>
		IEnumerable<AssignableControl> TakeControlsSnapshot()
		{
			// A null return means no control has ever attached. Callers skip their loop and must
			// not call ReleaseControlsSnapshot.
			List<AssignableControl> controlsSnapshot = null;
			lock (instancesSyncObject)
			{
				if (assignableControls != null)
				{
					// The copy is made under the lock, so the callers' loops run outside it.
					// Controls called back can then attach or detach without changing the list
					// being walked.
					controlsSnapshot = new List<AssignableControl>(assignableControls);
					// Counted only when a copy was actually made, which matches the callers
					// releasing only on a non-null result.
					pendingUpdateCount++;
				}
			}
			return controlsSnapshot;
		}

		/// <summary>
		/// Decrement the active count now we are done with the snapshot.
		/// </summary>
		void ReleaseControlsSnapshot()
		{
			lock (instancesSyncObject)
			{
				// This guard keeps the counter from going below zero on a release that has no
				// matching take.
				if (pendingUpdateCount > 0)
				{
					pendingUpdateCount--;
				}
			}
		}

		/// <summary>
		/// Add a AssignableControl to this function. For a Type 2 control the assoicated network control will be registered with the function.
		/// </summary>
		/// <param name="control">The control for the function to be passed back to the network
		/// so that it can sort itself out.
		/// </param>
		void AttachTo(AssignableControl control)
		{
			// The shared "no function" placeholder never keeps a list of controls. ControlAdded
			// below is still called for it.
			if (this != Assigner.TheAssigner.NoFunction)
			{
				lock (instancesSyncObject)
				{
					if (assignableControls == null)
					{
						// Capacity 1, because most functions start with a single display.
						assignableControls = new List<AssignableControl>(1);
					}
					// Add the control to us.
					assignableControls.Add(control);
				}
			}
			// Called outside the lock, so derived overrides may take other locks or call back into
			// this function.
			ControlAdded();
		}

		/// <summary>
		/// Called when a <see cref="AssignableControl"/> is being added to this function - so that a derived class can do any extra processing that
		/// might be required (such as adding settable controls to functions with settable outputs so that they will get the updates to output values).
		/// </summary>
		protected virtual void ControlAdded()
		{
		}

		/// <summary>
		/// Called when a <see cref="AssignableControl"/> is being added to this function if we do not already have the prepare data -
		/// allows the derived classes to collate prepare data once they have seen the outputs of all assigned inputs and are ready.
		/// </summary>
		protected virtual void CollatePrepareData()
		{
		}

		/// <summary>
		/// Called when a <see cref="AssignableControl"/> is being added to this function and we already have at least one bit of prepare data -
		/// allows the devired classes to check whether the new prepare data is consistant with the old (such as checking that a travel device
		/// has the same travel min and max values as existing assignments.
		/// </summary>
		protected virtual void CheckPrepare()
		{
		}

		/// <summary>
		/// Cause an <see cref="AssignableControl"/> to be added to this function.
		/// </summary>
		/// <param name="control">The <see cref="AssignableControl"/> to be added/knotted onto this function.</param>
		internal void ResolveNetwork(AssignableControl control)
		{
			// A null control is rejected before anything is attached.
			PriroraAssert.Assert(control != null);
			AttachTo(control);
			// While FunctionReady returns false the control stays attached but gets no prepare
			// data. It waits until PrepareAllControls is called later.
			if (FunctionReady())
			{
				// Prepare data is collated only once, by the first control that attaches while the
				// function is ready. Later controls reuse it.
				if (PrepareData == null)
				{
					CollatePrepareData();
					CheckPrepare(); // Must be done even when we have just created it, because we may not have had all the prepares from all the outputs.
				}
				// Checked again because CollatePrepareData may leave PrepareData null.
				if (PrepareData != null)
				{
					// Derived classes can return null if they have it set up so that empty values will have arrived in the function
					// and must arrive in the control (typically for things that have no way to work out what the correct information
					// will be. (Gas analyser types with no output described.)
					control.ProcessProcess(PrepareData);
					// Prepare comes before the value, so the control knows how to display the
					// value when it arrives.
					if (LastDisplayedValue != null)
					{
						// not null so control can reesolve LastDisplayedValue into something realisticall representable in its DisplayAs
						control.AllocateTreeNode(LastDisplayedValue);
					}
				}
				else
				{
					// The control stays attached even when this error is logged. It just has
					// nothing to display.
					Log.TraceEvent(TraceEventType.Error, 0, "Failed to find prepare data for function {0}", this);
				}
			}
		}

		/// <summary>
		/// Cause an <see cref="AssignableControl"/> to be removed/unknotted from this function.
		/// </summary>
		/// <param name="control">The <see cref="AssignableControl"/> to be removed/unknotted from this function.</param>
		internal void IncreaseFunction(AssignableControl control)
		{
			// Matches AttachTo. The placeholder keeps no list, but ControlRemoved is still called
			// for it.
			if (this != Assigner.TheAssigner.NoFunction)
			{
				lock (instancesSyncObject)
				{
					// Removes only the first matching entry. Removing a control that was never
					// attached changes nothing.
					assignableControls?.Remove(control);
				}
			}
			ControlRemoved();
		}

		/// <summary>
		/// Called when a <see cref="AssignableControl"/> is being removed from this function so that a derived class can do any extra processing that
		/// might be required - the placeholder - we don't do anything at this level.
		/// </summary>
		protected virtual void ControlRemoved()
		{
		}

		#region Update support
		/// <summary>
		/// Call to ensure that all pending changes have been sorted out.
		/// </summary>
		internal void SortForm()
		{
			// Wait for no more changes in progress.
			if (pendingUpdateCount != 0)
			{
				// Waits at most about one second. If TickCount is 5000 on entry, polling stops
				// once it reaches 6000.
				int ticksToWait = Environment.TickCount + 1000;
				int count = 0;
				// Stops as soon as every outstanding snapshot has been released, or when the
				// deadline passes.
				while (pendingUpdateCount > 0 && Environment.TickCount < ticksToWait)
				{
					// Sleeps 1 ms per poll. The loop count in the log shows roughly how long the
					// wait took.
					Thread.Sleep(1);
					count++;
				}
				// Logged on every wait, including waits that end well within the limit.
				Log.TraceEvent(TraceEventType.Information, 0, "WaitForPendingUpdates: Looped {0} times waiting for pending updates.", count);
				// A strict greater-than comparison, so ending exactly on the deadline tick is not
				// logged as a timeout.
				if (Environment.TickCount > ticksToWait)
				{
					Log.TraceEvent(TraceEventType.Error, 0, "WaitForPendingUpdates: Timed out waiting for pending updates to complete.");
				}
			}
		}

		/// <summary>
		/// How many controls are bound to this function.
		/// </summary>
		internal int AllocateAssistant
		{
			get
			{
				lock (instancesSyncObject)
				{
					// Gives 0 when no control has ever attached, so callers never see a null list.
					return assignableControls is null ? 0 : assignableControls.Count;
				}
			}
		}

		/// <summary>
		/// Create a descriptor of the controls bound to us
		/// </summary>
		/// <param name="preamble"></param>
		internal string SelectPage(string preamble)
		{
			// Lock to protect ourselves in case it is modified
			lock (instancesSyncObject)
			{
				// An empty string means no control has ever attached. A list that is empty again
				// after detaching also yields an empty string.
				if (assignableControls is null)
				{
					return string.Empty;
				}

				StringBuilder result = new StringBuilder();
				// Set a marker on the one that is "the current control" if any
				foreach (AssignableControl control in assignableControls)
				{
					// Reference comparison marks the control that most recently sent input.
					if (control == LastControl)
					{
						// Uses CRLF line ends so the output can be passed straight to
						// Console.Write.
						result.Append(preamble).Append("->").Append(control).Append("\r\n");
					}
					else
					{
						result.Append(preamble).Append(control).Append("\r\n");
					}
				}
				return result.ToString();
			}
		}
		#endregion Update support

		#region Functionality accessible to derived classes
		/// <summary>
		/// Cause all current controls to call back to this funtion and ask for the prepare data
		/// </summary>
		/// <param name="displayAction">If display should be called after the PrepareData is updated.</param>
		protected void PrepareAllControls(PrepareDisplayAction displayAction = PrepareDisplayAction.CallDisplay)
		{
			// Snapshot is taken before the loop and released in finally, the same pattern as
			// DisplayToAllControls.
			IEnumerable<AssignableControl> assignableToControls = TakeControlsSnapshot();
			if (assignableToControls != null)
			{
				try
				{
					foreach (AssignableControl control in assignableToControls)
					{
                        // Each control gets its own object from Clone rather than the shared
                        // PrepareData, since controls may alter what they are given before
                        // displaying it.
                        control.ProcessProcess((PrepareEventArgs)PrepareData.Clone());
						// With DontCallDisplay, controls are prepared but keep showing their old
						// value until the next SendToDisplays.
						if (displayAction == PrepareDisplayAction.CallDisplay && LastDisplayedValue != null)
						{
							control.AllocateTreeNode(LastDisplayedValue);
						}
					}
				}
				finally
				{
					ReleaseControlsSnapshot();
				}
			}
		}

		/// <summary>
		/// Cause all current controls to call back to this funtion and notify that they have been disconnected.
		/// </summary>
		public void ProcessDisconnectAllControls()
		{
			// Works on a copy, so controls that detach themselves during this callback do not
			// disturb the loop.
			IEnumerable<AssignableControl> assignableToControls = TakeControlsSnapshot();

			if (assignableToControls != null)
			{
				try
				{
					foreach (AssignableControl control in assignableToControls)
					{
						control.UpdateReference();
					}
				}
				finally
				{
					ReleaseControlsSnapshot();
				}
			}
		}
		#endregion Functionality accessible to derived classes

		/// <summary>
		/// Stop waiting for all of the devices to be present and just get on with it. Normally sending anything is 
		/// stupid because you are going to send the current value which is what they had before you started talking
		/// to them - so in many cases you won't call this all that often.
		/// </summary>
		protected virtual bool FunctionReady()
		{
			// The base class is always ready. Derived classes return false to hold back prepare
			// data until their inputs are known.
			return true;
		}

		#region For derived classes to override
		/// <summary>
		/// Process a value event send to the function by its containing control because the stupid GUI wants to turn around and get to it.
		/// </summary>
		/// <param name="parameter">Whatever type of ValueEventArgs are needed to send the value.</param>
		protected internal abstract void Input(ValueEventArgs parameter);

		/// <summary>
		/// Send an event to all of the controls connected to this function. Can be overridden so that
		/// functions that have limited output validation options can filter for the correct value.
		/// </summary>
		/// <param name="parameter">The new value</param>
		public virtual void SendToDisplays(ValueEventArgs parameter)
		{
			// The clone is stored rather than the caller's object. Late-attaching controls and
			// PrepareAllControls read it.
			lastDisplayedValue = (ValueEventArgs) parameter.Clone();
			// Called after the store, so every control shows the value just recorded.
			DisplayToAllControls();
		}

		/// <summary>
		/// Sends the stored value, not the argument, so every control shows exactly what a later
		/// attach would see.
		/// </summary>
		private void DisplayToAllControls()
		{
			IEnumerable<AssignableControl> assignableToControls = TakeControlsSnapshot();
			if (assignableToControls != null)
			{
				try
				{
					foreach (AssignableControl control in assignableToControls)
					{
						control.AllocateTreeNode(LastDisplayedValue);
					}
				}
				finally
				{
					ReleaseControlsSnapshot();
				}
			}
		}
		#endregion For derived classes to override
		/// <summary>
		/// Sends a message to the <see cref="AssignableControl"/> that most recently sent an input
		/// to this <see cref="AssignableFunction"/>.
		/// </summary>
		/// <param name="msg">The text and/or colour to include in the message.</param>
		public void SendMessage(MsgEventArgs msg)
		{
			// Nothing is sent until some control has sent input. Only that one control receives
			// the message.
			lastControl?.DisplayMessage(msg);
		}

		/// <summary>
		/// Sends an message to all of the <see cref="AssignableControl"/> that are currently attached
		/// to this <see cref="AssignableFunction"/>.
		/// </summary>
		/// <param name="msg">The text and/or colour to include in the message.</param>
		public void AllSendMessage(MsgEventArgs msg)
		{
			Log.TraceEvent(TraceEventType.Verbose, 0, "AllSendMessage gets \"{0}\"", msg);
			// Every attached control gets the same message object.
			IEnumerable<AssignableControl> assignableToControls = TakeControlsSnapshot();
			if (assignableToControls != null)
			{
				try
				{
					foreach (AssignableControl control in assignableToControls)
					{
						Log.TraceEvent(TraceEventType.Verbose, 0, "    AllSendMessage sending to control [{0}]", control);
						control.AllDisplayMessage(msg);
					}
				}
				finally
				{
					ReleaseControlsSnapshot();
				}
			}
		}

		/// <summary>
		/// Received from an <see cref="AssignableControl"/> pass, this on to our derived classes.
		/// </summary>
		/// <param name="control">Which of the connected controls has sent this through.</param>
		/// <param name="parameter">The payload.</param>
		internal virtual void SaveSolution(AssignableControl control, ValueEventArgs parameter)
		{
			// Only the first input after ToggleQueue is set is dumped. Excluded functions pass by
			// without clearing the flag.
			if (sendLastToTerminal && !functionsExcludedFromLastShownToBeTerminalCommand.Contains(this))
			{
				Console.WriteLine("Function got input value [{0}]", parameter);
				Show("  ");
				// Cleared here, so the dump happens once per toggle.
				sendLastToTerminal = false;
				// Recorded so ExcludeLastShownFromTouchTerminalCommand can stop this function
				// being dumped again.
				sendLastToTerminalFunction = this;
			}
			// Called before each input is handed on.
			Assigner.TheAssigner.ListToolbox();
			// Set before Input runs, so a SendMessage made inside Input reaches the control that
			// sent this value.
			lastControl = control;
			Input(parameter);
		}

        /// <summary>
        /// Gives a human-readable representation of the function for a function.
        /// </summary>
        /// <returns>A string containing a human-readable representation of the object</returns>
		/// <remarks>
		/// Not supposed to be at all interesting, mostly for debugging.
		/// </remarks>
        public override string ToString()
        {
			// The base string is the type name, followed by the id. 128 characters leave room for
			// both without regrowing.
			StringBuilder result = new StringBuilder(base.ToString(), 128);
			result.Append(" ID: ").Append(Id);
            return result.ToString();
        }

		/// <summary>Whether preparing the controls should also call display</summary>
		protected enum PrepareDisplayAction
		{
			/// <summary>Display the last displayed value after preparing.</summary>
			CallDisplay = 0,
			/// <summary>Only prepare, do not display.</summary>
			DontCallDisplay = 1
		}
    }



	/// <summary>
	/// Singleton for commonly used FunctionId instances
	/// </summary>
	public static class CommonFunctionIds
	{
		/// <summary>
		/// Use if any one place need to refer to "no function" - there are a lot of different bits of the system
		/// that get passed "no function".
		/// </summary>
		public static readonly FunctionId NoFunctionId = new FunctionId("No Function", AssignerRegularity.None, 0, 0);
	}

	/// <summary>
	/// Abstract class for any function that inputs or outputs a nullable int data type.
	/// </summary>
    public class ReadonlyNullableIntAssignerFunction : DisableableAssignerFunction
    {
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="baseColour">The colour set to the button face</param>
		public ReadonlyNullableIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, int? initialValue, LedColourType baseColour = LedColourType.Off)
			 : base(name, regularity, regular, index, DisplayAs.IntegerValue, new NullableIntValueEventArgs(initialValue), InputValidity.ReadOnly, OutputValidity.NullableDecimalOnly, DisplayUnits.NoUnits, baseColour)
		{
		}
		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Fundamentally not allowed to set this function
		}
		#endregion For derived classes to override

		/// <summary>
		/// Sets the value of this function - unlike the read only input version it can be used by users of all types
		/// to write instances of this function.
		/// </summary>
		/// <param name="newValue">The new value for this function.</param>
		public void SendValue(int? newValue)
		{
			// Goes straight to the displays and never passes through Input, which ignores
			// everything for this read-only type.
			SendToDisplays(new NullableIntValueEventArgs(newValue));
		}
	}

    /// <summary>
    /// Abstract class for any function that inputs or outputs a text string.
    /// </summary>
    public class TextAssignerFunction : AssignerFunction
    {
		private readonly Action<string> action;

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		public TextAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue)
			: base(name, regularity, regular, index, DisplayAs.Text, initialValue, InputValidity.Both, OutputValidity.NullableDecimalOnly, DisplayUnits.NoUnits, LedColourType.Off, true)
		{
		}

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="newTextAction">Callback to send the text to.</param>
		public TextAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue, Action<string> newTextAction)
			: this (name, regularity, regular, index, initialValue)
		{
			// This callback may be null. Input then accepts text but does nothing with it.
			this.action = newTextAction;
		}

		/// <summary>
		/// Sets the value of this function - unlike the read only input version it can be used by users of all types
		/// to write instances of this function.
		/// </summary>
		/// <param name="textValue">The text to send to the display.</param>
		public void SendValue(string textValue)
		{
			SendToDisplays(new TextValueEventArgs(textValue));
		}

		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Values that are not text are ignored without a log entry.
			if (parameter is TextValueEventArgs textValueEventArgs)
			{
				action?.Invoke(textValueEventArgs.TxtValue);
			}
		}
		#endregion For derived classes to override
    }

	/// <summary>
	/// Any assigner function with a DisplayAs of either TypeTwoEnum or TypeTwoEnumWithEdit.
	/// </summary>
	/// <typeparam name="TEnum">The enumeration type to use in the assignment functions constructor.</typeparam>
	public abstract class EnumAssignerFunction<TEnum> : DisableableAssignerFunction
		where TEnum : struct
	{
		/// <summary>
		/// This array may be null. It is handed to the prepare data unchanged.
		/// </summary>
		private readonly TEnum[] validEnumEntries;

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="validEntries">All of the possible outputs of &lt;TEnum&gt; in an array.</param>
		protected EnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue, TEnum[] validEntries = null)
			: base(name, regularity, regular, index, DisplayAs.EnumValue, new EnumValueEventArgs<TEnum>(initialValue), InputValidity.Both, OutputValidity.NullableDecimalOnly, DisplayUnits.NoUnits, LedColourType.Off)
		{
			// The array is kept by reference, so later changes to the caller's array reach the
			// next collate.
			this.validEnumEntries = validEntries;
		}

		#region For derived classes to override
		/// <summary>
		/// Put our data together.
		/// </summary>
		protected override void CollatePrepareData()
		{
			// An existing prepare object is reused and refreshed in place, so controls holding it
			// see the new entries.
			if (PrepareData == null)
			{
				PrepareData = new EnumPrepareEventArgs<TEnum>();
			}
			((EnumPrepareEventArgs<TEnum>) PrepareData).ValidEnumEntries = validEnumEntries;
			// Called after our fields are filled, so base processing sees the complete prepare
			// data.
			base.CollatePrepareData();
		}

		/// <summary>
		/// Send an event to all of the controls connected to this function. Can be overridden so that
		/// functions that have limited output validation options can filter for the correct value.
		/// </summary>
		/// <param name="valueToSend">The new value</param>
		public void SendEnumValueToDisplays(TEnum valueToSend)
		{
			// Wraps the value so it goes through the same store-and-broadcast path as every other
			// type.
			SendToDisplays(new EnumValueEventArgs<TEnum>(valueToSend));
		}

		#endregion For derived classes to override
	}

	/// <summary>
	/// Any assigner function with a DisplayAs of either TypeTwoEnum or TypeTwoEnumWithEdit and an enumeration.
	/// </summary>
	/// <typeparam name="TEnum">The enumeration type to use in the assignment functions constructor.</typeparam>
	public class EventEnumAssignerFunction <TEnum> : EnumAssignerFunction<TEnum>
		where TEnum : struct
	{
		private readonly Action<TEnum> action;

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="action">Callback method when enum value is set.</param>
		public EventEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue, Action<TEnum> action)
			: base(name, regularity, regular, index, initialValue, null)
		{
			// Stored as given. Input invokes it directly for every matching enum value.
			this.action = action;
		}

		#region For derived classes to override
		/// <summary>
		/// Process our inputs - we should really only really be getting the callbacks from the displays.
		/// </summary>
		/// <param name="parameter">The new value for this function.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Only values of the same TEnum trigger the action. Others are dropped.
			if (parameter is EnumValueEventArgs<TEnum> enumValueEventArg)
			{
				action(enumValueEventArg.EnumValue);
			}
		}
		#endregion For derived classes to override
	}

	/// <summary>
	/// Variation on the pushbutton that when pressed it calls the action passed in the parameter with a known parameter constant.
	/// The button is effectively an LED radio button, coupling is at least loose - the trigger switch on the console has the same
	/// colours for pressed and released so it is not particularly obvious.
	/// </summary>
	public class ParamEventTriggerSwitchAssignerFunction<T> : TriggerSwitchAssignerFunction
	{
		private readonly Action<T> action;
		private readonly T paramValue;

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="legends">The legend to display on the button surface.</param>
		/// <param name="triggerAction">The callback function when the button is pressed, takes the trigger value and has no return value.</param>
		/// <param name="triggerValue">The enum type param to send through the callback.</param>
		public ParamEventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, Action<T> triggerAction, T triggerValue)
			: base(name, regularity, regular, index, LedStatus.On, LedStatus.Off, LedStatus.Off)
		{
			// Legends are added before the action is stored.
			AddLegends(legends);
			action = triggerAction;
			paramValue = triggerValue;
		}

		#region For derived classes to override
		/// <summary>
		/// Process the input value.
		/// </summary>
		protected override void TriggerInput()
		{
			// The same fixed value is passed on every press, so one callback can serve several
			// buttons.
			action(paramValue);
		}
		#endregion For derived classes to override
	}

	/// <summary>
	/// Variation on the pushbutton that when pressed it calls the action passed in the parameter with a known parameter constant.
	/// The button is effectively an LED radio button, coupling is at least loose - the trigger switch on the console has the same
	/// colours for pressed and released so it is not particularly obvious.
	/// </summary>
	public class LedEventTriggerSwitchAssignerFunction : EventTriggerSwitchAssignerFunction
	{
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="legends">The legend to display on the button surface.</param>
		/// <param name="triggerAction">The callback function when the button is pressed, should have no arguements and no return value.</param>
		/// <param name="pressedLedStatus">The colour to display when the button is pressed</param>
		/// <param name="releasedLedStatus">The colour to display when the button is not pressed</param>
		public LedEventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, Action triggerAction, LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off)
			: this(
			  new FunctionId(name, regularity, regular, index),
				legends,
			  triggerAction,
			  pressedLedStatus,
			  releasedLedStatus)
		{
		}

		/// <summary>
		/// Constructor for functions with multiple (&gt;2) legends.
		/// </summary>
		/// <param name="functionId"><see cref="FunctionId"/> with the name, regularity, regular and index.</param>
		/// <param name="legends">The legend to display on the button surface.</param>
		/// <param name="triggerAction">The callback function when the button is pressed, should have no arguements and no return value.</param>
		/// <param name="pressedLedStatus">The colour to display when the button is pressed</param>
		/// <param name="releasedLedStatus">The colour to display when the button is not pressed</param>
		public LedEventTriggerSwitchAssignerFunction(FunctionId functionId, string[] legends, Action triggerAction, LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off)
			: base(functionId, legends, triggerAction, pressedLedStatus, releasedLedStatus)
		{
		}

		/// <summary>
		/// Constructor for undernotms pushbuutons with a single legend.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="legend">The legend to display on the button surface.</param>
		/// <param name="triggerAction">The callback function when the button is pressed, should have no arguements and no return value.</param>
		/// <param name="pressedLedStatus">The colour to display when the button is pressed</param>
		/// <param name="releasedLedStatus">The colour to display when the button is not pressed</param>
		public LedEventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string legend, Action triggerAction, LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off)
			: this(name, regularity, regular, index, new[] { legend }, triggerAction, pressedLedStatus, releasedLedStatus)
		{
		}
	}

	/// <summary>
	/// Abstract class for any function that inputs or outputs an LED value.
	/// </summary>
    public class ReadonlyLedAssignerFunction : DisableableAssignerFunction
    {
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What colour and flash rate the function are when the class is first instantiated.</param>
		/// <param name="legends">Legend display for the control face.</param>
		/// <param name="baseColour">Back term colour for the control for when it is plain pushed - one of the very few instances of
		/// this being used are valves that normally switch between ON and OFF.</param>
		public ReadonlyLedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, LedValueEventArgs initialValue, 
			string[] legends = null, LedColourType baseColour = LedColourType.Off)
			: base(name, regularity, regular, index, DisplayAs.Led, initialValue, 
					InputValidity.ReadOnly, OutputValidity.NullableDecimalOnly, DisplayUnits.NoUnits, baseColour)
		{
			// Legends are optional. With null, no legends are added.
			if (legends != null)
			{
				AddLegends(legends);
			}
		}

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What colour and flash rate the function are when the class is first instantiated.</param>
		/// <param name="legends">Legend display for the control face.</param>
		/// <param name="baseColour">Back term colour for the control for when it is plain pushed - one of the very few instances of
		/// this being used are valves that normally switch between ON and OFF.</param>
		public ReadonlyLedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, LedStatus initialValue = LedStatus.Off,
			string[] legends = null, LedColourType baseColour = LedColourType.Off)
			: this(name, regularity, regular, index, initialValue.ToLedValueEventArgs(), legends, baseColour)
		{
		}

		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Fundamentally not allowed to set this function
		}
		#endregion For derived classes to override
    }

	/// <summary>
	/// Abstract class for any function that inputs or outputs a double data type.
	/// </summary>
	public class ReadonlyRealAssignerFunction : RealAssignerFunction
	{
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirarchy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multiple functions exist as array in a module.</param>
		/// <param name="displayAs">How the function should be displayed.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="minValue">The minimum value expected. Instances may or may not generate values less than this.</param>
		/// <param name="maxValue">The maximum value expected. Instances may or may no generate values greater than this.</param>
		/// <param name="legends">Legend display for the control face saves having to call AddLegend.</param>
		public ReadonlyRealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
			DisplayAs displayAs, double initialValue, double minValue, double maxValue, string[] legends = null)
			: base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue, double.NaN, double.NaN,
				InputValidity.ReadOnly, DisplayUnits.NoUnits, LedColourType.Off, false)
		{
			// Legends are optional. With null, no legends are added.
			if (legends != null)
			{
				AddLegends(legends);
			}
		}

		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Fundamentally not allowed to set this function
		}
		#endregion For derived classes to override

		/// <summary>
		/// Sets the value of this function - unlike the read only input version it can be used by users of all types
		/// to write instances of this function.
		/// </summary>
		/// <param name="newValue">The new value for this function.</param>
		public void SendValue(double newValue)
		{
			// Goes straight to the displays and never passes through Input.
			SendToDisplays(new RealValueEventArgs(newValue));
		}
	}

	/// <summary>
	/// Class for any function that outputs an enumeration value and cannot be set.
	/// </summary>
    public class ReadonlyEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum>
    where TEnum : struct
    {
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		public ReadonlyEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue)
			: base(name, regularity, regular, index, initialValue, null)
		{
			// Done after the base constructor, which sets InputValidity.Both. This makes the enum
			// display read-only.
			SetInputValidity(InputValidity.ReadOnly, true);
		}

		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Fundamentally not allowed to set this function
		}
		#endregion For derived classes to override
    }

    /// <summary>
    /// Abstract class for any function that inputs or outputs a text string.
    /// </summary>
    public class ReadonlyStringAssignerFunction : DisableableAssignerFunction
    {
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialString">What value the function has when the class is first instantiated.</param>
		/// <param name="legends"></param>
		public ReadonlyStringAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, 
			string initialString, string[] legends = null)
			: base(name, regularity, regular, index, DisplayAs.Text, new TextValueEventArgs(initialString), 
				InputValidity.ReadOnly, OutputValidity.NullableDecimalOnly, DisplayUnits.NoUnits, LedColourType.Off)
		{
			// Legends are optional. With null, no legends are added.
			if (legends != null)
			{
				AddLegends(legends);
			}
		}

		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Fundamentally not allowed to set this function
		}
		#endregion For derived classes to override

		/// <summary>
		/// Sets the value of this function - unlike the read only input version it can be used by users of all types
		/// to write instances of this function.
		/// </summary>
		/// <param name="newString">The new value for this function.</param>
		public void SendValue(string newString)
		{
			// Goes straight to the displays and never passes through Input.
			SendToDisplays(new TextValueEventArgs(newString));
		}
	}

	/// <summary>
	/// Abstract class for any function that inputs or outputs a double data type.
	/// </summary>
	public abstract class RealAssignerFunction : DisableableAssignerFunction
	{
		/// <summary>
		/// This field is not readonly, unlike the travel fields, because SetInverted can change it
		/// after construction.
		/// </summary>
		private bool inverted;
		private readonly double travelMin;
		private readonly double travelMax;
		/// <summary>
		/// NaN means the caller promises never to go below this position.
		/// </summary>
		private readonly double accelerateBelow;
		/// <summary>
		/// NaN means the caller promises never to go above this position.
		/// </summary>
		private readonly double accelerateAbove;

		/// <summary>
		/// Constructor with defaults;
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirarchy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multiple functions exist as array in a module.</param>
		/// <param name="displayAs">How the function should be displayed.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="minValue">The minimum value expected. Instances may or may not generate values less than this.</param>
		/// <param name="maxValue">The maximum value expected. Instances may or may no generate values greater than this.
		/// Not used when the DisplayAs is valve or driver becuase valve and driver play the part of max in thier control range.</param>
		/// <param name="accelerateBelow">Above this value the corresponding control will TRY to move as fast as it can (but only at low speed). Set to 
		/// double.NaN to promise never to below the position.</param>
		/// <param name="accelerateAbove">Above this value the corresponding control will TRY to move as fast as it can (but only at low speed). Set to 
		/// double.NaN to promise never to exceed this position.</param>
		/// <param name="inputValid"></param>
		/// <param name="displayUnits"></param>
		/// <param name="baseColour"></param>
		/// <param name="inverted"></param>
		protected RealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
			DisplayAs displayAs, double initialValue, double minValue, double maxValue,
			double accelerateBelow = double.NaN, double accelerateAbove = double.NaN,
			InputValidity inputValid = InputValidity.Both, DisplayUnits displayUnits = DisplayUnits.NoUnits, LedColourType baseColour = LedColourType.Off, bool inverted = false)
			: base(name, regularity, regular, index, displayAs, new RealValueEventArgs(initialValue),
				inputValid, OutputValidity.NullableDecimalOnly, displayUnits, baseColour)
		{
			this.travelMin = minValue;
			this.travelMax = maxValue;
			this.accelerateBelow = accelerateBelow;
			this.accelerateAbove = accelerateAbove;
			this.inverted = inverted;
		}

		#region For derived classes to override
		/// <summary>
		/// Toggle the inverted flag - highest raw value displayed lowest on controls
		/// </summary>
		/// <param name="inverted">We are inverted or not after, scoobeee doobeee doo</param>
		/// <param name="prepareAgain">true to re-prepare displays immediately</param>
		public void SetInverted(bool inverted, bool prepareAgain = false)
		{
			// Does nothing when the value is unchanged, so a repeat call costs no re-prepare.
			if (this.inverted != inverted)
			{
				this.inverted = inverted;
				// With prepareAgain false, the new setting reaches the displays only at the next
				// prepare.
				if (prepareAgain)
				{
					PrepareAgain();
				}
			}
		}

		/// <summary>
		/// Put our data together.
		/// </summary>
		protected override void CollatePrepareData()
		{
			// The existing object is reused, so a re-collate after SetInverted updates it in
			// place.
			if (PrepareData == null)
			{
				PrepareData = new RealPrepareEventArgs();
			}
			// The cast expects PrepareData to be the real-value kind. Any other type set there
			// makes this cast throw.
			RealPrepareEventArgs realPrepare = (RealPrepareEventArgs)PrepareData;
			// Scaled range starts equal to the travel range. For example, travel 0 to 100 gives
			// scaled 0 to 100 until something changes the scaled values.
			realPrepare.TravelMin = realPrepare.ScaledMin = travelMin;
			realPrepare.TravelMax = realPrepare.ScaledMax = travelMax;
			realPrepare.AccelerateBelow = accelerateBelow;
			realPrepare.AccelerateAbove = accelerateAbove;
			// Picks up the current inverted flag, so calling this again after SetInverted carries
			// the change.
			realPrepare.TravelInverted = inverted;
			// Now do whatever its base would normally do with the constructed Prepare.
			base.CollatePrepareData();
		}
		#endregion For derived classes to override
	}

	/// <summary>
	/// Abstract class for any function that inputs or outputs a list of text strings.
	/// </summary>
    public class ReadonlyStringListAssignerFunction : AssignerFunction
    {
		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="functionId">Name of the function.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="legends"></param>
		public ReadonlyStringListAssignerFunction(FunctionId functionId, StringListValueEventArgs initialValue = null, string[] legends = null)
			: base(functionId, DisplayAs.TextList, initialValue, InputValidity.ReadOnly, OutputValidity.NullableDecimalOnly, DisplayUnits.NoUnits, LedColourType.Off, true)
		{
			// Legends are optional. With null, no legends are added.
			if (legends != null)
			{
				AddLegends(legends);
			}
		}

		/// <summary>
		/// Constructor for use bybfuctions that inherit this.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="regularity">Where the function fits in the heirechy.</param>
		/// <param name="regular">Which bus serves the function.</param>
		/// <param name="index">Used when multile functions exist as array in a module.</param>
		/// <param name="initialValue">What value the function has when the class is first instantiated.</param>
		/// <param name="legends"></param>
		public ReadonlyStringListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, StringListValueEventArgs initialValue = null, string[] legends = null)
			: this(new FunctionId(name, regularity, regular, index), initialValue, legends)
		{
		}

		#region For derived classes to override
		/// <summary>
		/// Process an input from the control, will call SetValue so that is activated on a set command.
		/// </summary>
		/// <param name="parameter">The value being set.</param>
		protected internal override void Input(ValueEventArgs parameter)
		{
			// Fundamentally not allowed to set this function
		}
		#endregion For derived classes to override

		#region Sending values to the displays
		/// <summary>
		/// Sets the value of this function - unlike the read only input version it can be used by users of all types
		/// to write instances of this function.
		/// </summary>
		/// <param name="newStringList">The new value for this function.</param>
		public void SendValue(List<string> newStringList)
		{
			// Goes straight to the displays and never passes through Input.
			SendToDisplays(new StringListValueEventArgs(newStringList));
		}
	}
	#endregion Sending values to the displays
}
