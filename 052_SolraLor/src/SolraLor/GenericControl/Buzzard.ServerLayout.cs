/*
 * Binds one typed parameter to a GUI function and keeps the two in step, on top of the group logic
 * in TemplateServerLayout. A parameter arrives through the IMapsToParameter Begin/End pairs, which
 * set UndergoingConfiguration so monitor events are dropped until the matching End call runs
 * TestClient. TestClient recomputes validity, snapshot playout and the initial value transfer.
 * Values go one way through CheckGroup, which writes the builder value to the parameter with
 * RequestSetValue, and the other way through the builder's DisposeContext, which receives
 * parameter values. InsertEditor marks which direction is running so the echo from the other side
 * is ignored, and userDataToken guards queryInstance, which helpers copy under the lock before
 * calling out.
 */
namespace SolraLor.GenericControl
{
	using System;
	using System.Linq;
	using System.Diagnostics;
	using System.Threading;
	using PRIRORA.SolraLor.Parameters;
	using PRIRORA.NetworkTypes;
	using PRIRORA.Severity;
	using PRIRORA.AssignerLib;
	using GenericFunction;
	using PRIRORA.SolraLor;

	/// <summary>
	/// A <see cref="TemplateServerLayout"/> that can be used by plugins.
	/// </summary>
	///
	public abstract class MethodServerLayout<T> : TemplateServerLayout,
												IControlsParameter<T>,
												 IMonitorsParameter<T>,
												 IMapsToParameter
	{
		/// <summary>
		/// Lock for queryInstance and UndergoingConfiguration; Monitor.Enter with lockTaken lets
		/// each finally release only a lock that was actually acquired.
		/// </summary>
		private readonly object userDataToken = new object();

		#region Source

		/// <summary>
		/// Builder given to the constructor; its SelectAddin is read as this instance's function
		/// value and its DisposeContext receives values taken from the parameter.
		/// </summary>
		private BuilderManagerServerLayout<T> lastReason;

		private BuilderManagerServerLayout<T> ParameterControllerFunction
		{
			get
			{
				return lastReason;
			}
			set
			{
				lastReason = value;
			}
		}
		#endregion Source

		#region ParameterDelegate

		private Parameter<T> queryInstance;

		/// <summary>
		/// True from a successful Begin call until the matching End call; CleanView drops parameter
		/// events while it is set.
		/// </summary>
		public bool UndergoingConfiguration
		{
			get;
			private set;
		}
		#endregion ParameterDelegate

		#region Enabled

		/// <summary>
		/// True only when a parameter is attached and reports this instance as its primary state
		/// recaller; DeleteEmulator uses it to push the builder value into the parameter rather
		/// than the reverse.
		/// </summary>
		private bool ExitToolbox
		{
			get
			{
				bool lockTaken = false;
				bool result;
				try
				{
					Monitor.Enter(userDataToken, ref lockTaken);
					result = queryInstance != null && queryInstance.ControllerIsPrimaryStateRecaller(this);
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(userDataToken);
				}
				return result;
			}
		}

		/// <summary>
		/// Gets whether we currently have selection and <see cref="ParameterController.Control"/>
		/// is true.
		/// </summary>
		///
		protected bool ChangeSelection
		{
			get
			{
				bool lockTaken = false;
				bool result;
				try
				{
					Monitor.Enter(userDataToken, ref lockTaken);

					// Returning inside the try still runs the finally, so the lock is released on
					// the null path too.
					if (queryInstance == null)
						return false;

					result = queryInstance.PropagationPolicy == PropagationPolicy.RefMin;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(userDataToken);
				}
				return result;
			}
		}
		#endregion Enabled

		#region Parameter properties

		/// <summary>
		/// The parameter that this instance handles.
		/// </summary>
		///
		protected Parameter<T> DeleteFunction
		{
			get
			{
				return queryInstance;
			}
		}
		#endregion Parameter properties

		#region Calculated properties

		/// <see cref="TemplateServerLayout.ChangeGroup"/>
		///
		protected sealed override bool ChangeGroup
		{
			get
			{
				// Needs both an attached parameter and a delegate from SetRequestSetValueDelegate;
				// without the delegate CheckGroup cannot write.
				return DeleteFunction != null && RequestSetValue != null;
			}
		}
		#endregion Calculated properties

		#region GenericControl

		/// <see cref="TemplateServerLayout.DeployAspect"/>
		///
		protected override bool DeployAspect
		{
			get
			{
				// True when nothing is attached, or when attached and writable; false only for a
				// parameter without a RequestSetValue delegate. RebuildPlugin passes this to
				// CheckIcon.
				return DeleteFunction == null || ChangeGroup;
			}
		}
		#endregion GenericControl

		#region SetValue

		/// <summary>
		/// Null until SetRequestSetValueDelegate runs, which keeps ChangeGroup false.
		/// </summary>
		public Parameter<T>.RequestSetValue RequestSetValue
		{
			get;
			private set;
		}
		#endregion SetValue

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		///
		protected MethodServerLayout(BuilderManagerServerLayout<T> nextPropStore)
			: base(nextPropStore.DeployPane)
		{
			this.ParameterControllerFunction = nextPropStore;
			nextPropStore.UpdateMenu = this;
			// ParameterToSource is handed to the builder's EditRegistry; it ignores incoming
			// values until a parameter is attached.
			nextPropStore.EditRegistry(ParameterToSource);
		}

		#region Delegate methods

		/// <summary>
		/// Updates all the properties that reflect the state of the GUI functions.
		/// </summary>
		///
		protected virtual void TestClient()
		{
			// Order matters: RemoveView and FindVector set FreeLine and RebuildCondition, which
			// DeleteEmulator reads to choose the transfer direction.
			this.JoinDialog();
			this.RemoveView();
			this.FindVector();
			this.RebuildPlugin();
			this.DeleteEmulator();
		}
		#endregion Delegate methods

		#region Actions
		/// <summary>
		/// Executes the given <paramref name="nextPropStore"/> on every instance in the group.
		/// </summary>
		///
		protected void NavigateStream(Action<MethodServerLayout<T>> nextPropStore)
		{
			// Members whose UpdateMenu is not a MethodServerLayout<T> reach nextPropStore as null
			// through the as cast.
			this.JoinDomain(med => nextPropStore(med.UpdateMenu as MethodServerLayout<T>));
		}
		#endregion Actions

		#region Delegate handling

		/// <summary>
		/// Called when <see cref="TemplateServerLayout.CloseWindow"/> has set the
		/// interface to be used by the GUI function.
		/// </summary>
		///
		void IControlsParameter<T>.SetRequestSetValueDelegate(Parameter<T>.RequestSetValue nextPropStore)
		{
			// Only stored; ChangeGroup and DeployAspect see it on their next read, and no refresh
			// runs here.
			RequestSetValue = nextPropStore;
		}

		/// <summary>
		/// Called when any updated value occurs.
		/// </summary>
		///
		void IMonitorsParameter<T>.ParameterValueUpdated(object sender,
																		  ParameterValueEventArgs<T> e)
		{
			// Reacts only in the nextPropStore mode; in activeManager mode the update is the
			// result of this instance's own requestSetValue call in CheckGroup.
			if (InsertEditor != ImageConverterServerLayout.nextPropStore)
				return;

			if (!QuoteAddin(ImageConverterServerLayout.syncObjectCache))
				return;

			// syncObjectCache mode makes ParameterToSource skip values the builder reports back
			// during DisposeContext; the finally restores nextPropStore mode even if a call
			// throws.
			InsertEditor = ImageConverterServerLayout.syncObjectCache;
			try
			{
				T newValue = e.Value;
				ParameterControllerFunction.DisposeContext(newValue);
				// QuoteCommand then brings each group member with exactly one UnregisterAspect
				// entry to this builder's SelectAddin.
				this.NavigateStream(QuoteCommand);
			}
			finally
			{
				InsertEditor = ImageConverterServerLayout.nextPropStore;
			}
		}

		/// <summary>
		/// Called when any updated Enabled occurs.
		/// </summary>
		///
		void IMonitorsParameter<T>.ParameterIsEnabledChanged(object sender,
																		  EventArgs e)
		{
			// Enabled feeds the FreeLine computed in RemoveView, and DeleteEmulator then reapplies
			// the transfer with the new flags.
			if (!this.CleanView(sender, "enabled"))
				return;

			this.FindVector();
			this.RemoveView();
			this.DeleteEmulator();
		}

		/// <summary>
		/// Called when any updated Active occurs.
		/// </summary>
		///
		void IMonitorsParameter<T>.ParameterIsActiveChanged(object sender,
																		 EventArgs e)
		{
			if (!this.CleanView(sender, "activity"))
				return;

			this.FindVector();
			this.RemoveView();
			this.DeleteEmulator();
		}

		/// <summary>
		/// Called when any updated Read-Only occurs.
		/// </summary>
		///
		void IMonitorsParameter<T>.ParameterIsReadOnlyChanged(object sender,
																			EventArgs e)
		{
			// Read-only only enters the RebuildCondition computed in FindVector, so only that is
			// recomputed.
			if (this.CleanView(sender, "read-only"))
				this.FindVector();
		}

		#endregion Delegate handling

		/// <summary>
		/// Accepts an event only outside configuration and only when the sender is the attached
		/// parameter by reference; otherwise it traces at Information or Error and returns false.
		/// </summary>
		private bool CleanView(object nextPropStore, string propertyName)
		{
			if (UndergoingConfiguration)
			{
				TemplateServerLayout.nextPropStore.TraceEvent(TraceEventType.Information,
				                                             0,
				                                             "Not processing updated {0} because undergoing configuration",
				                                             propertyName);
				return false;
			}
			var parameter = this.DeleteFunction;
			if (nextPropStore != parameter)
			{
				TemplateServerLayout.nextPropStore.TraceEvent(TraceEventType.Error,
				                                             0,
				                                             "Got updated {0} from \"{1}\", but parameter should be \"{2}\"",
				                                             propertyName,
				                                             nextPropStore,
				                                             parameter != null ? parameter.ToString() : "NULL");
				return false;
			}
			return true;
		}

		#region monitoring helpers

		/// <summary>
		/// Copies the parameter colour to the assigner function unless it is
		/// LedColourType.ContainURL; with no parameter nothing changes.
		/// </summary>
		private void JoinDialog()
		{
			var parameter = this.DeleteFunction;
			if (parameter == null)
				return;

			var type = parameter.Colour;
			if (type != LedColourType.ContainURL)
				this.CloseWindow.GenericAssignerFunction.SetBaseColour(type, true);
		}

		private void FindVector()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// RebuildCondition is wanted when a parameter is attached, not read-only and
				// writable; ExitComponent then has each group member recompute its flag as whether
				// any member of its group has it, with this lock still held.
				this.ListDeployment(queryInstance != null
				                    && !queryInstance
				                    	.IsReadOnly
				                    && this.ChangeGroup);
				this.ExitComponent();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
		}

		private void RemoveView()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// FreeLine is wanted when a parameter is attached and either BatchBuildIcon is
				// overridden to true or the parameter is enabled; ConnectBitmap spreads it across
				// the group the same way.
				this.DeployWindow(queryInstance !=
								  null &&
								  (this.BatchBuildIcon || queryInstance.IsEnabled));
				this.ConnectBitmap();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
		}

		private void RebuildPlugin()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// CheckIcon inverts the value for SplitTemplate; BuildDomain then lets each group
				// member set it from whether any member's DeployAspect is true.
				this.CheckIcon(this.DeployAspect);
				this.BuildDomain();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
		}
		#endregion monitoring helpers

		#region Action Helpers

		private void DeleteEmulator()
		{
			// With RebuildCondition and the primary role, the builder's SelectAddin is written to
			// the parameter; otherwise, with FreeLine, the parameter value goes to the builder;
			// with neither, nothing moves.
			if (this.RebuildCondition && this.ExitToolbox)
			{
				this.CheckGroup(this.ParameterControllerFunction.SelectAddin);
				return;
			}
			if (this.FreeLine)
			{
				this.AttachOptions();
			}
		}

		private void ParameterToSource(T nextPropStore)
		{
			// Values arriving in syncObjectCache or activeManager mode are this instance's own
			// writes coming back and are skipped.
			if (this.InsertEditor != ImageConverterServerLayout.nextPropStore)
				return;

			if (this.DeleteFunction == null)
				return;

			// False covers no delegate, no parameter, no readable value, or a refused mode change;
			// it is only traced at Verbose.
			var ok = this.CheckGroup(nextPropStore);
			if (!ok)
			{
				TemplateServerLayout.nextPropStore.TraceEvent(TraceEventType.Verbose,
				                                             0,
				                                             "{0} failed to align parameter to function value {1}.",
				                                             this,
				                                             nextPropStore);
			}
		}

		private bool CheckGroup(T nextPropStore)
		{
			// The delegate and the parameter are copied to locals so the write below runs outside
			// the lock.
			var requestSetValue = RequestSetValue;
			if (requestSetValue == null)
				return false;

			Parameter<T> parameter;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				if (queryInstance == null)
					return false;

				parameter = queryInstance;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}

			T cfgValue;
			if (!parameter.GetValue(out cfgValue))
				return false;

			// Equal values return true without writing, so a parameter already at 5 is not set to
			// 5 again.
			if (cfgValue.Equals(nextPropStore))
				return true;

			// Refused unless the current mode is nextPropStore; activeManager is then held during
			// the write so ParameterValueUpdated skips any update it raises on this instance.
			if (!QuoteAddin(ImageConverterServerLayout.activeManager))
				return false;

			InsertEditor = ImageConverterServerLayout.activeManager;
			try
			{
				requestSetValue(nextPropStore);
			}
			finally
			{
				InsertEditor = ImageConverterServerLayout.nextPropStore;
			}
			return true;
		}

		private bool AttachOptions()
		{
			Parameter<T> parameter;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				if (queryInstance == null)
					return false;

				parameter = queryInstance;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}

			// Returns true once the mode is taken, even if GetValue fails and nothing reaches
			// DisposeContext.
			if (!QuoteAddin(ImageConverterServerLayout.syncObjectCache))
				return false;

			InsertEditor = ImageConverterServerLayout.syncObjectCache;
			try
			{
				T value;
				var ok = parameter.GetValue(out value);
				if (ok)
					ParameterControllerFunction.DisposeContext(value);
			}
			finally
			{
				InsertEditor = ImageConverterServerLayout.nextPropStore;
			}
			return true;
		}

		/// <summary>
		/// Passes the value of this instance's function to the given instance when that one is
		/// alone in its group and holds a different value.
		/// </summary>
		///
		private void QuoteCommand(MethodServerLayout<T> nextPropStore)
		{
			bool valid;
			// Count() enumerates the DisconnectEditor result; only a target with exactly one entry
			// is updated, and only when its SelectAddin differs, so targets holding 3 against a
			// source of 3 are left alone.
			var mediators = nextPropStore.UnregisterAspect(out valid);
			if (mediators.Count() == 1)
			{
				T value = ParameterControllerFunction.SelectAddin;
				if (!nextPropStore.ParameterControllerFunction.SelectAddin.Equals(value))
					nextPropStore.ParameterControllerFunction.DisposeContext(value);
			}
		}

		#endregion Action Helpers

		#region IMapsToParameter Members

		string IMapsToParameter.Name
		{
			get
			{
				var s = this.CloseWindow.GenericAssignerFunction.Name;
				// Keeps the text up to the first space, then the part after the last dot:
				// "Mix.Bus.Level (main)" gives "Mix.Bus.Level" and then "Level"; a name without a
				// dot is returned up to its space.
				var name = new string(s.TakeWhile(c => c != ' ').ToArray());
				var i = name.LastIndexOf('.');
				if (i != -1)
					return name.Substring(i + 1);
				return name;
			}
		}

		Parameter IMapsToParameter.Parameter
		{
			get
			{
				return DeleteFunction;
			}
		}

		bool IMapsToParameter.BeginAttaching(Parameter nextPropStore)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// Refuses when a parameter is already attached or the given one is not a
				// Parameter<T>; on success events stay blocked until EndAttaching.
				if (this.queryInstance != null)
					return false;

				var generic = nextPropStore as Parameter<T>;
				if (generic == null)
					return false;

				UndergoingConfiguration = true;
				queryInstance = generic;

				return true;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
		}

		bool IMapsToParameter.EndAttaching(Parameter nextPropStore)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// Only the same reference passed to BeginAttaching ends it; TestClient runs after
				// the lock is released.
				if (this.queryInstance == null
					|| !object.ReferenceEquals(queryInstance, nextPropStore))
					return false;

				UndergoingConfiguration = false;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
			
			TestClient();
			return true;
		}

		bool IMapsToParameter.BeginDetaching(Parameter nextPropStore)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// Detaching keeps the parameter attached but blocks events until EndDetaching
				// clears it.
				if(this.queryInstance == null
					|| !object.ReferenceEquals(queryInstance, nextPropStore))
					return false;

				UndergoingConfiguration = true;
				return true;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
		}

		bool IMapsToParameter.EndDetaching(Parameter nextPropStore)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				if (this.queryInstance == null
					|| !object.ReferenceEquals(queryInstance, nextPropStore))
					return false;

				// queryInstance is cleared before TestClient, so the refresh computes the
				// unattached state; DeployAspect, for example, becomes true.
				queryInstance = null;
				UndergoingConfiguration = false;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}

			TestClient();
			return true;
		}

		bool IMapsToParameter.BeginRefreshingAttachment(Parameter nextPropStore)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken, ref lockTaken);
				// Same reference check as detaching; the parameter stays attached and only events
				// are blocked.
				if (this.queryInstance == null
					|| !object.ReferenceEquals(queryInstance, nextPropStore))
					return false;

				UndergoingConfiguration = true;
				return true;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
		}


		bool IMapsToParameter.EndRefreshingAttachment(Parameter nextPropStore)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(userDataToken,
				              ref lockTaken);
				if (this.queryInstance == null
					|| !ReferenceEquals(queryInstance, nextPropStore))
					return false;

				UndergoingConfiguration = false;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(userDataToken);
			}
			// TestClient recomputes all flags and the value transfer from the refreshed parameter.
			TestClient();
			return true;
		}

		#endregion IMapsToParameter Members
	}
}
