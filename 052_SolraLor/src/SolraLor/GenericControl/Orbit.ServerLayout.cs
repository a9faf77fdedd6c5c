namespace SolraLor.GenericControl
{
	using GenericFunction;
	using PRIRORA.AssignerLib;
	using PRIRORA.GenericFunctionLib;
	using PRIRORA.SolraLor.Parameters;
	using PRIRORA.NetworkTypes;
	using PRIRORA.Severity;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Diagnostics;
	using System.Threading;

	/// <summary>
	/// Connects a <see cref="GenericFunction.IconDesigner"/> with the GUI and with the other
	/// instances in its group.
	/// </summary>
	///
	public abstract class TemplateServerLayout
	{
		/// <summary>
		/// Trace source used by all parameter controllers.
		/// </summary>
		protected static SeverityTraceSource nextPropStore = new SeverityTraceSource("ParameterController", true);

		/// <summary>
		/// The function from which this instance gets its values.
		/// </summary>
		private readonly IconDesigner syncObjectCache;

		/// <summary>
		/// Backs RebuildCondition; wrapperDisposed below backs FreeLine. Both change only through
		/// their property setters, so the change events fire.
		/// </summary>
		private bool activeManager;
		private bool wrapperDisposed;
		private ImageConverterServerLayout firstName;

		private EventHandler filterInitializedHandlers;
		private EventHandler timerInstanceHandlers;

		private ControllerCapabilities firstKeywords;

		/// <summary>
		/// The base is built before a derived constructor body runs, so overrides reached from here
		/// cannot rely on derived fields.
		/// </summary>
		protected TemplateServerLayout(IconDesigner nextPropStore)
		{
			// The source must be stored first, because ReplaceDisk and the next line read it
			// through CloseWindow.
			this.syncObjectCache = nextPropStore;

			this.ReplaceDisk();
			// The assigner function starts with its validity set to false. Input and output
			// validity are set later by ListDeployment and DeployWindow.
			this.CloseWindow.GenericAssignerFunction.SetValidity(false);
		}

		#region Events

		/// <summary>
		/// An event fired when <see cref="TemplateServerLayout.RebuildCondition"/> has changed.
		/// </summary>
		///
		public event EventHandler filterInitialized
		{
			// Lock-free subscribe. Delegates are immutable, so Combine builds a new list.
			// CompareExchange installs it only if no other thread swapped the field in the
			// meantime. Otherwise the loop retries with the newer list.
			add 
			{
				EventHandler h = filterInitializedHandlers;
				EventHandler x;
				do
				{
					x = h;
					EventHandler y = (EventHandler)Delegate.Combine(x, value);
					h = Interlocked.CompareExchange(ref filterInitializedHandlers, y, x);
				} while (h != x);
			}
			// Same retry loop as add. Removing a handler that is not subscribed leaves the list
			// unchanged.
			remove
			{
				EventHandler h = filterInitializedHandlers;
				EventHandler x;
				do
				{
					x = h;
					EventHandler y = (EventHandler)Delegate.Remove(x, value);
					h = Interlocked.CompareExchange(ref filterInitializedHandlers, y, x);
				} while (h != x);
			}
		}

		private void DisposeMethod()
		{
			// Reads the field once into a local, so a concurrent remove cannot null it between the
			// check and the call.
			var handler = filterInitializedHandlers;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// An event fired when <see cref="TemplateServerLayout.FreeLine"/> has changed.
		/// </summary>
		///
		public event EventHandler timerInstance
		{
			add 
			{ 
				EventHandler h = timerInstanceHandlers;
				EventHandler x;
				do
				{
					x = h;
					EventHandler y = (EventHandler)Delegate.Combine(x, value);
					h = Interlocked.CompareExchange(ref timerInstanceHandlers, y, x);
				} while (h != x);
			}
			remove
			{
				EventHandler h = timerInstanceHandlers;
				EventHandler x;
				do
				{
					x = h;
					EventHandler y = (EventHandler)Delegate.Remove(x, value);
					h = Interlocked.CompareExchange(ref timerInstanceHandlers, y, x);
				} while (h != x);
			}
		}
		
		private void SortPage()
		{
			var handler = timerInstanceHandlers;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion Events

		#region Properties

		/// <see cref="TemplateServerLayout.Capabilities"/>
		///
		private void ReplaceDisk()
		{
			// Every instance drives the LED. The two focus capabilities are added only when
			// EnablePane accepts the source.
			this.Capabilities =
				ControllerCapabilities.DrivesLed;

			if (PluginSettingsServerLayout.EnablePane(this.CloseWindow))
				this.Capabilities |= ControllerCapabilities.FocusesAssigner
									 | ControllerCapabilities.FocusesMonitor;
		}

		#region Source
		/// <summary>
		/// The <see cref="GenericFunction.IconDesigner"/> from which this instance gets its values.
		/// </summary>
		///
		public IconDesigner CloseWindow
		{
			get
			{
				return syncObjectCache;
			}
		}
		#endregion Source

		#region Valid
		/// <summary>
		/// Gets whether this instance gets updates from its source and forwards those updates
		/// to the GUI.
		/// </summary>
		///
		public bool RebuildCondition
		{
			get
			{
				return activeManager;
			}
			private set
			{
				// Returns early on an unchanged value, so filterInitialized fires only on a real
				// change.
				if (activeManager == value)
					return;

				activeManager = value;
				DisposeMethod();
			}
		}
		#endregion Valid

		#region Enabled
		/// <summary>
		/// Gets whether this instance forwards updates from the GUI to its source.
		/// </summary>
		///
		public bool FreeLine
		{
			get
			{
				return wrapperDisposed;
			}
			private set
			{
				// Same rule as RebuildCondition: timerInstance fires only on a real change.
				if (wrapperDisposed == value)
					return;

				wrapperDisposed = value;
				SortPage();
			}
		}
		#endregion Enabled

		/// <see cref="TemplateServerLayout.ChangeGroup"/>
		///
		protected abstract bool ChangeGroup { get; }

		/// <see cref="TemplateServerLayout.DeployAspect"/>
		///
		protected abstract bool DeployAspect { get; }

		/// <see cref="TemplateServerLayout.BatchBuildIcon"/>
		///
		protected virtual bool BatchBuildIcon
		{
			get
			{
				return false;
			}
		}

		#region Capabilities
		/// <summary>
		/// Gets a flag indicating what this instance can do.
		/// </summary>
		///
		public ControllerCapabilities Capabilities
		{
			get
			{
				return firstKeywords;
			}
			private set
			{
				firstKeywords = value;
			}
		}
		#endregion Capabilities

		#region InputringMode
		/// <summary>
		/// For the parent function that holds this instance, this property sets 
		/// the inputring mode by which setting the value has been caused.
		/// </summary>
		///
		protected internal ImageConverterServerLayout InsertEditor
		{
			get
			{
				return firstName;
			}
			internal set
			{
				// ProcessTextFile receives the previous mode, and only when the mode actually
				// changed.
				if (firstName == value)
					return;

				var old = firstName;
				firstName = value;
				ProcessTextFile(old);
			}
		}

		/// <summary>
		/// Checks if this instance accepts a change to <see cref="TemplateServerLayout.InsertEditor"/>.
		/// </summary>
		/// <param name="nextPropStore">New inputring mode.</param>
		protected virtual bool QuoteAddin(ImageConverterServerLayout nextPropStore)
		{
			// A switch to the nextPropStore mode is always accepted. The other two modes may only
			// be entered from nextPropStore, so one value transfer cannot start while another is
			// running. Any other value throws.
			var inputProcessingMode = nextPropStore;
			switch (inputProcessingMode)
			{
				case ImageConverterServerLayout.nextPropStore:
					return true;
				case ImageConverterServerLayout.syncObjectCache:
				case ImageConverterServerLayout.activeManager:
					return InsertEditor == ImageConverterServerLayout.nextPropStore;
				default:
					throw new ArgumentOutOfRangeException("inputProcessingMode");
			}
		}
		#endregion InputringMode
		#endregion Properties

		/// <summary>
		/// This is called when the value of <see cref="TemplateServerLayout.InsertEditor"/> changes.
		/// </summary>
		/// <param name="nextPropStore">The old inputring mode.</param>
		protected virtual void ProcessTextFile(ImageConverterServerLayout nextPropStore)
		{
		}

		#region Enumeration Methods

		protected void JoinDomain(Action<ServerEventArgsServerLayout> nextPropStore)
		{
			// A source without a ProjectLoader group has no peers, so the action is never called.
			var mgr = this.CloseWindow.GenericGrouping as ProjectLoader;
			if (mgr == null)
				return;

			foreach (var med in mgr.FormatDialog().OfType<ServerEventArgsServerLayout>())
				nextPropStore(med);
		}

		internal IEnumerable<ServerEventArgsServerLayout> UnregisterAspect(out bool nextPropStore)
		{
			var mgr = this.CloseWindow.GenericGrouping as ProjectLoader;
			if (mgr == null)
			{
				// Reports false and an empty sequence when the source has no ProjectLoader group.
				nextPropStore = false;
				return Enumerable.Empty<ServerEventArgsServerLayout>();
			}

			nextPropStore = true;
			return mgr.DisconnectEditor().OfType<ServerEventArgsServerLayout>();
		}
		#endregion Enumeration Methods

		#region Actions

		protected void NavigateStream(Action<TemplateServerLayout> nextPropStore)
		{
			this.JoinDomain(med => nextPropStore(med.UpdateMenu));
		}

		/// <summary>
		/// Calls <see cref="TemplateServerLayout.OpenQueue"/> on every instance in the group of
		/// <see cref="TemplateServerLayout.CloseWindow"/>.
		/// </summary>
		///
		protected void ExitComponent()
		{
			this.NavigateStream(med => med.OpenQueue());
		}

		/// <summary>
		/// Calls <see cref="TemplateServerLayout.FreeNode"/> on every instance in the group of
		/// <see cref="TemplateServerLayout.CloseWindow"/>.
		/// </summary>
		///
		protected void ConnectBitmap()
		{
			this.NavigateStream(med => med.FreeNode());
		}

		/// <summary>
		/// Checks whether any instance in the group satisfies <paramref name="nextPropStore"/>
		/// and passes the result to <paramref name="syncObjectCache"/>.
		/// </summary>
		///
		private void NavigateMethod(Func<TemplateServerLayout, bool> nextPropStore,
		                          Action<bool> syncObjectCache)
		{
			bool valid;
			var mediators = this.UnregisterAspect(out valid);
			// Without a group the result is false and the predicate is not called. Any returns
			// true as soon as one instance in the group matches.
			bool needed = valid && mediators.Select(med => med.UpdateMenu).Any(nextPropStore);
			syncObjectCache(needed);
		}

		private void OpenQueue()
		{
			// Input stays valid while any instance in the group still has RebuildCondition set.
			this.NavigateMethod(med => med.RebuildCondition, this.ListDeployment);
		}

		private void FreeNode()
		{
			this.NavigateMethod(med => med.FreeLine, this.DeployWindow);
		}

		/// <summary>
		/// Calls <see cref="TemplateServerLayout.SaveAssembly"/> on every instance in the group.
		/// </summary>
		///
		protected void BuildDomain()
		{
			this.NavigateStream(med => med.SaveAssembly());
		}

		/// <summary>
		/// Calls <see cref="TemplateServerLayout.CheckIcon"/> depending on whether any instance in the group
		/// needs the value.
		/// </summary>
		///
		private void SaveAssembly()
		{
			this.NavigateMethod(med => med.DeployAspect, this.CheckIcon);
		}
		#endregion Actions

		#region Tools

		/// <summary>
		/// Tells the function in which this instance sits whether its value needs to be
		/// transferred to this instance.
		/// </summary>
		///
		protected void CheckIcon(bool nextPropStore)
		{
			var src = this.CloseWindow.GenericStorage;
			// Only snapshot storage is affected; any other storage returns without tracing.
			var ssvSrc = src as SnapshotStorageGenericStorage;

			if (ssvSrc == null)
				return;

			TemplateServerLayout.nextPropStore.TraceEvent(TraceEventType.Verbose, 0,
			                         "{0} SetSnapshotValuePlayoutAllowed to {1}",
			                         this,
			                         nextPropStore);
			// The storage takes the opposite flag. For example, needed = true calls
			// SplitTemplate(false).
			var inverted = !nextPropStore;
			ssvSrc.SplitTemplate(inverted);
		}


		/// <summary>
		/// Calls all functions that determine what this instance needs to do.
		/// </summary>
		///
		public void RegisterQueue()
		{
			// Input first, then output, matching the order the flags are rebuilt in by derived
			// classes.
			this.OpenQueue();
			this.FreeNode();
		}

		/// <summary>
		/// Sets <see cref="TemplateServerLayout.RebuildCondition"/> and configures the assigner function
		/// of <see cref="TemplateServerLayout.CloseWindow"/> accordingly.
		/// </summary>
		/// <param name="nextPropStore">New value of <see cref="TemplateServerLayout.RebuildCondition"/>.</param>
		protected void ListDeployment(bool nextPropStore)
		{
			// The property is set before the assigner is changed, so filterInitialized handlers
			// run before the assigner sees the new validity.
			this.RebuildCondition = nextPropStore;
			var assigner = this.CloseWindow.GenericAssignerFunction;
			assigner.SetInputValidity(nextPropStore
			                          	? InputValidity.OperableOn
			                          	: InputValidity.ValidNone,
			                          true);
		}

		/// <summary>
		/// Sets <see cref="TemplateServerLayout.FreeLine"/> and configures the assigner function
		/// of <see cref="TemplateServerLayout.CloseWindow"/> accordingly.
		/// </summary>
		/// <param name="nextPropStore">New value of <see cref="TemplateServerLayout.FreeLine"/>.</param>
		protected void DeployWindow(bool nextPropStore)
		{
			this.FreeLine = nextPropStore;
			var assigner = this.CloseWindow.GenericAssignerFunction;
			assigner.SetOutputValidity(nextPropStore
			                           	? OutputValidity.OperableOn
			                           	: OutputValidity.ValidNone,
			                           true);
		}
		#endregion Tools
	}
}
