/*
 * Abstract base for controllers bound to one GenericFunction. Construction stores the function,
 * derives capabilities from its storage, marks the assigner function invalid and registers the
 * instance in a shared static registry keyed by the assigner's id. Input and output enabled flags
 * raise change events and are mirrored into the assigner's input and output validity. In
 * master-slave groupings, each master's input, output and snapshot-playout state is recomputed as
 * true when at least one slave controller meets the matching condition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SolraLor.GenericControl;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.GenericControl {
	public abstract class ParameterController {
		/// <summary>
		/// The source name is built from nameof parts, giving
		/// "SolraLor.GenericControl.ParameterController".
		/// </summary>
		protected static SeverityTraceSource Trace = new SeverityTraceSource( $"{nameof( SolraLor )}.{nameof( GenericControl )}." + nameof( ParameterController ) );
		#region Controllers handling

		/// <summary>
		/// Shared by every controller and guarded by locking on the dictionary itself; a later
		/// controller with the same assigner id overwrites the earlier entry.
		/// </summary>
		private static readonly Dictionary<FunctionId, ParameterController> controllers = new Dictionary<FunctionId, ParameterController>();

		/// <summary>
		/// The predicate runs while the lock is held, and the result is a new dictionary, so
		/// callers can iterate it without the lock or changes from other threads.
		/// </summary>
		public static Dictionary<FunctionId, ParameterController> GetControllers( Func<FunctionId, bool> functionIdPredicate ) {
			PriroraAssert.Assert( functionIdPredicate != null );
			lock( controllers ) {
				return controllers.Where( pair => functionIdPredicate.Invoke( pair.Key ) ).ToDictionary( pair => pair.Key, pair => pair.Value );
			}
		}

		#endregion
		#region Initialization

		private readonly GenericFunction genericFunction;
		private bool inputEnabled;
		private bool outputEnabled;
		private InputProcessingMode inputProcessingMode;
		private ControllerCapabilities capabilities;

		/// <summary>
		/// The field is assigned before InitializeCapabilities because that call reads the
		/// GenericFunction property, which asserts non-null. The instance is registered before any
		/// derived constructor body runs, so GetControllers can return it while it is still partly
		/// built.
		/// </summary>
		protected ParameterController( GenericFunction genericFunction ) {
			PriroraAssert.Assert( genericFunction != null );
			this.genericFunction = genericFunction;
			InitializeCapabilities();
			GenericAssignerFunction genericAssignerFunction = GenericFunction.GenericAssignerFunction;
			genericAssignerFunction.SetValidity( false );
			lock( controllers ) controllers[genericAssignerFunction.Id] = this;
		}
		#endregion
		#region Handles assigned parameters

		private ParameterMappingKey mappingKey;

		/// <summary>
		/// The getter builds a fresh default key on each call without storing it, so reading first
		/// does not block a later one-time set; a second set or a null value throws.
		/// </summary>
		public virtual ParameterMappingKey MappingKey {
			get {
				return mappingKey ?? new ParameterMappingKey( FamiliesExtensions.AllFamilies, DefaultParameterName );
			}
			set {
				if( value == null ) throw new ArgumentNullException( nameof( value ) );
				if( mappingKey != null ) {
					throw new InvalidOperationException( "Parameter mapping key can not be changed after init" );
				}
				mappingKey = value;
			}
		}

		/// <summary>
		/// Takes the assigner name up to its first space, then the part after the last dot:
		/// "A.B.Gain (L)" gives "A.B.Gain", then "Gain". A name with no dot is returned whole, and
		/// a name that starts with a space yields an empty string.
		/// </summary>
		private string DefaultParameterName {
			get {
				string name = new string( GenericFunction.GenericAssignerFunction.Name.TakeWhile( c => c != ' ' ).ToArray() );
				int lastIndex = name.LastIndexOf( '.' );
				return lastIndex != -1 ? name.Substring( lastIndex + 1 ) : name;
			}
		}

		#endregion

		public GenericFunction GenericFunction {
			get {
				PriroraAssert.Assert( genericFunction != null );
				return genericFunction;
			}
		}

		/// <summary>
		/// The private setter raises InputEnabledChanged only when the value actually changes.
		/// </summary>
		public bool InputEnabled {
			get {
				return inputEnabled;
			}
			private set {
				if( inputEnabled == value ) return;
				inputEnabled = value;
				OnInputEnabledChanged();
			}
		}

		/// <summary>
		/// Same rule as InputEnabled: OutputEnabledChanged fires only on a real change.
		/// </summary>
		public bool OutputEnabled {
			get {
				return outputEnabled;
			}
			private set {
				if( outputEnabled == value ) return;
				outputEnabled = value;
				OnOutputEnabledChanged();
			}
		}

		protected internal abstract bool ControlsParameter {
			get;
		}

		protected internal abstract bool IsPrimaryParameterStateRecaller {
			get;
		}

		protected internal abstract bool ShouldAllowSnapshotValuePlayout {
			get;
		}

		protected virtual bool OutputAlwaysEnabledWhenParameterAttached {
			get {
				return false;
			}
		}

		public ControllerCapabilities Capabilities {
			get {
				return capabilities;
			}
			private set {
				capabilities = value;
			}
		}

		/// <summary>
		/// Observing is always granted; Recalling and Storing are added together, and only when the
		/// function has actual storage.
		/// </summary>
		private void InitializeCapabilities() {
			ControllerCapabilities capabilities = ControllerCapabilities.Observing;
			if( GenericFunction.HasActualStorage() ) {
				capabilities |= ControllerCapabilities.Recalling | ControllerCapabilities.Storing;
			}
			Capabilities = capabilities;
		}

		/// <summary>
		/// Assigning an equal value does nothing; otherwise the field is updated first and the hook
		/// then receives the previous mode. The setter does not consult
		/// MayEnterInputProcessingMode.
		/// </summary>
		protected internal InputProcessingMode InputProcessingMode {
			get {
				return inputProcessingMode;
			}
			internal set {
				if( inputProcessingMode == value ) return;
				InputProcessingMode oldMode = inputProcessingMode;
				inputProcessingMode = value;
				HandleInputProcessingModeChanged( oldMode );
			}
		}

		protected virtual bool MayEnterInputProcessingMode( InputProcessingMode inputProcessingMode ) {
			switch( inputProcessingMode ) {
				case InputProcessingMode.None:
					return true;
				case InputProcessingMode.FromParameter:
				case InputProcessingMode.FromFunction:
					// FromParameter and FromFunction can be entered only from None, so they cannot be chained
					// or re-entered. None can always be entered.
					return InputProcessingMode == InputProcessingMode.None;
				default:
					// Any mode value outside None, FromParameter and FromFunction is rejected.
					throw new ArgumentOutOfRangeException( nameof( inputProcessingMode ) );
			}
		}

		protected virtual void HandleInputProcessingModeChanged( InputProcessingMode oldMode ) {
		}

		protected virtual bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave {
			get {
				return true;
			}
		}

		protected virtual bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller {
			get {
				return true;
			}
		}

		#region Grouping masters

		/// <summary>
		/// Does nothing unless the grouping is master-slave; masters that do not implement
		/// IParameterControllerFunction are skipped.
		/// </summary>
		protected void ForAllGroupingMasterFunctions( Action<IParameterControllerFunction> actionToPerformOnGroupingMasterFunction ) {
			PriroraAssert.Assert( actionToPerformOnGroupingMasterFunction != null );
			MasterSlaveGenericGrouping masterSlaveGroup = GenericFunction.GenericGrouping as MasterSlaveGenericGrouping;
			if( masterSlaveGroup == null ) {
				return;
			}

			foreach( IParameterControllerFunction masterParameterControllerFunction in masterSlaveGroup.GetMasterFunctions().OfType<IParameterControllerFunction>() ) {
				actionToPerformOnGroupingMasterFunction.Invoke( masterParameterControllerFunction );
			}
		}

		protected void ForAllGroupingMasterParameterControllers( Action<ParameterController> actionToPerformOnGroupingMasterController ) {
			PriroraAssert.Assert( actionToPerformOnGroupingMasterController != null );
			ForAllGroupingMasterFunctions( function => actionToPerformOnGroupingMasterController.Invoke( function.ParameterController ) );
		}

		/// <summary>
		/// anySlaves is true whenever the grouping is master-slave, even if the returned sequence
		/// turns out empty; the sequence is lazy and reads the grouping when enumerated.
		/// </summary>
		protected internal IEnumerable<IParameterControllerFunction> GetSlaveParameterControllerFunctions( out bool anySlaves ) {
			MasterSlaveGenericGrouping masterSlaveGroup = GenericFunction.GenericGrouping as MasterSlaveGenericGrouping;
			if( masterSlaveGroup == null ) {
				anySlaves = false;
				return Enumerable.Empty<IParameterControllerFunction>();
			}
			anySlaves = true;
			return masterSlaveGroup.GetSlaveFunctions().OfType<IParameterControllerFunction>();
		}

		/// <summary>
		/// Example: slaves with InputEnabled false and true give true; no slaves, or no
		/// master-slave grouping, give false. setMasterState is invoked even when the result is
		/// unchanged.
		/// </summary>
		private void UpdateMasterState( Func<ParameterController, bool> checkSlaveController, Action<bool> setMasterState ) {
			PriroraAssert.Assert( checkSlaveController != null, "checkSlaveController is null" );
			PriroraAssert.Assert( setMasterState != null, "setMasterState is null" );

			bool anySlaves;
			IEnumerable<IParameterControllerFunction> otherGroupingMemberFunctions = GetSlaveParameterControllerFunctions( out anySlaves );
			bool slaveControllerHitsCondition = anySlaves && otherGroupingMemberFunctions.Select( function => function.ParameterController ).Any( checkSlaveController );
			setMasterState.Invoke( slaveControllerHitsCondition );
		}

		/// <summary>
		/// Called from a slave's side: each grouping master then recomputes its own input state
		/// from all of its slaves.
		/// </summary>
		protected void UpdateMasterInputEnabled() {
			ForAllGroupingMasterParameterControllers( controller => controller.UpdateInputEnabledAsMaster() );
		}

		protected void UpdateMasterOutputEnabled() {
			ForAllGroupingMasterParameterControllers( controller => controller.UpdateOutputEnabledAsMaster() );
		}

		/// <summary>
		/// Runs on the master; SetInputEnabled also updates the master's assigner input validity.
		/// </summary>
		private void UpdateInputEnabledAsMaster() {
			UpdateMasterState( controller => controller.InputEnabled, SetInputEnabled );
		}

		private void UpdateOutputEnabledAsMaster() {
			UpdateMasterState( controller => controller.OutputEnabled, SetOutputEnabled );
		}

		protected void UpdateMasterAllowSnapshotValuePlayout() {
			ForAllGroupingMasterParameterControllers( controller => controller.UpdateAllowSnapshotValuePlayoutAsMaster() );
		}

		private void UpdateAllowSnapshotValuePlayoutAsMaster() {
			UpdateMasterState( controller => controller.ShouldAllowSnapshotValuePlayout, SetSnapshotValuePlayoutAllowed );
		}

		/// <summary>
		/// Only snapshot storage is affected; other storage types return silently, but a null
		/// storage fails the assert. The allow flag is inverted because the storage API takes a
		/// block flag.
		/// </summary>
		protected void SetSnapshotValuePlayoutAllowed( bool allowSnapshotValuePlayout ) {
			GenericStorage genericStorage = GenericFunction.GenericStorage;
			PriroraAssert.Assert( genericStorage != null );
			SnapshotStorageGenericStorage snapshotStorage = genericStorage as SnapshotStorageGenericStorage;
			if( snapshotStorage == null ) {
				return;
			}
			Trace.TraceEvent( TraceEventType.Verbose, 0, "{0} SetSnapshotValuePlayoutAllowed to {1}", this, allowSnapshotValuePlayout );
			bool blockPlayout = !allowSnapshotValuePlayout;
			snapshotStorage.SetBlockPlayout( blockPlayout );
		}

		/// <summary>
		/// Recomputes both input and output from this controller's own slaves, unlike the
		/// UpdateMaster methods, which act on this controller's masters.
		/// </summary>
		public void RefreshEnabledStatesAsMaster() {
			UpdateInputEnabledAsMaster();
			UpdateOutputEnabledAsMaster();
		}
		#endregion

		/// <summary>
		/// The flag is set first, so InputEnabledChanged handlers run before the assigner validity
		/// changes. The validity call is made on every invocation, even when the flag was already
		/// equal.
		/// </summary>
		protected void SetInputEnabled( bool inputEnabled ) {
			InputEnabled = inputEnabled;
			GenericAssignerFunction assignerFunction = GenericFunction.GenericAssignerFunction;
			PriroraAssert.Assert( assignerFunction != null );
			assignerFunction.SetInputValidity( inputEnabled ? InputValidity.InputValid : InputValidity.InputInvalid, true );
		}

		/// <summary>
		/// As with SetInputEnabled, OutputEnabledChanged handlers run before the assigner output
		/// validity is written, and validity is written even when unchanged.
		/// </summary>
		protected void SetOutputEnabled( bool outputEnabled ) {
			OutputEnabled = outputEnabled;
			GenericAssignerFunction assignerFunction = GenericFunction.GenericAssignerFunction;
			PriroraAssert.Assert( assignerFunction != null );
			assignerFunction.SetOutputValidity( outputEnabled ? OutputValidity.OutputValid : OutputValidity.OutputInvalid, true );
		}

		#region Events

		private EventHandler inputEnabledChanged;
		/// <summary>
		/// Lock-free subscribe: the combined delegate is published with a compare-exchange, and the
		/// loop retries if another thread replaced the field between the read and the swap.
		/// </summary>
		public event EventHandler InputEnabledChanged {
			add {
				EventHandler handler = inputEnabledChanged;
				EventHandler ePrime;
				do {
					ePrime = handler;
					EventHandler tempHandler = (EventHandler) Delegate.Combine( ePrime, value );
					handler = Interlocked.CompareExchange( ref inputEnabledChanged, tempHandler, ePrime );
				} while( handler != ePrime );
			}
			// Same retry loop for unsubscribe; removing a handler that was never added leaves the
			// delegate unchanged.
			remove {
				EventHandler handler = inputEnabledChanged;
				EventHandler ePrime;
				do {
					ePrime = handler;
					EventHandler tempHandler = (EventHandler) Delegate.Remove( ePrime, value );
					handler = Interlocked.CompareExchange( ref inputEnabledChanged, tempHandler, ePrime );
				} while( handler != ePrime );
			}
		}

		/// <summary>
		/// The field is copied to a local first so a concurrent removal of the last handler cannot
		/// turn it null between the check and the call.
		/// </summary>
		private void OnInputEnabledChanged() {
			EventHandler eventHandler = inputEnabledChanged;
			eventHandler?.Invoke( this, EventArgs.Empty );
		}

		private EventHandler outputEnabledChanged;
		/// <summary>
		/// Uses the same compare-exchange loops as InputEnabledChanged.
		/// </summary>
		public event EventHandler OutputEnabledChanged {
			add {
				EventHandler handler = outputEnabledChanged;
				EventHandler ePrime;
				do {
					ePrime = handler;
					EventHandler tempHandler = (EventHandler) Delegate.Combine( ePrime, value );
					handler = Interlocked.CompareExchange( ref outputEnabledChanged, tempHandler, ePrime );
				} while( handler != ePrime );
			}
			remove {
				EventHandler handler = outputEnabledChanged;
				EventHandler ePrime;
				do {
					ePrime = handler;
					EventHandler tempHandler = (EventHandler) Delegate.Remove( ePrime, value );
					handler = Interlocked.CompareExchange( ref outputEnabledChanged, tempHandler, ePrime );
				} while( handler != ePrime );
			}
		}

		private void OnOutputEnabledChanged() {
			EventHandler eventHandler = outputEnabledChanged;
			eventHandler?.Invoke( this, EventArgs.Empty );
		}
		#endregion
	}
}
