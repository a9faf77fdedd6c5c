namespace PRIRORA.GenericFunctionLib
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Text;
	using System.Globalization;
	using System.Runtime.Serialization;
	using System.Threading;
	using ProtoBuf;					// Protobuf Wrapper
	using Severity;
	using CmdInterp;
	using UtilsLib;
	using AssignerLib;
	using NetworkTypes;
	

	/// <summary>
	/// Part of the storage system for generic lib function which require storage. Namely it deals with the storing/recalling
	/// of the GF, connects/disconnects slaves and implements ISnapshottable to be part of snapshot system. Derive from this 
	/// to implement a storage which uses a snapshot model. The snapshot object will manipulate you via ISnapshottable.
	/// 
	/// A storage is owned by a lib functions so the lib function can behave correctly when store or recall are called.
	/// The owned storage could get copied when recalling.
	/// </summary>
	public class SnapshotStorageGenericStorage : StorageGenericStorage, ISnapshottable 
	{
		#region Class Debug
		/// <summary>
		/// Selects which function DebugMe traces; changed at run time through the Name, Regularity,
		/// Regular and Index commands.
		/// </summary>
		private static string s_debugName = "FaderGain";
		private static AssignerRegularity s_debugRegularity = AssignerRegularity.PerChan;

		/// <summary>
		/// -1 means every regular or index matches in DebugMe.
		/// </summary>
		private static int s_regular = -1;
		private static int s_index = -1;

		/// <summary>
		/// ERR is normal error output, WARN shows storing/recalling problems but continues, INFO shows normal storing/recalling info, VERB shows lots
		/// </summary>
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SnapshotStorageGenericStorage");

		/// <summary>
		/// Registers the diagnostics commands once per process under the AUTO level.
		/// </summary>
		static SnapshotStorageGenericStorage()
		{
			Cmd setName = new Cmd("Name", "<name> Set name of function to debug", new CmdArgsDelegate(CmdSetName),
				new MandatoryArgument("name", "Name of function to debug"));

			Cmd setAssignerRegularity = new Cmd("Regularity", "<regularity> Set regularity of function to debug", new CmdArgsDelegate(CmdSetRegularity),
				new MandatoryArgument("regularity", "Regularity of function to debug"));

			Cmd setRegular = new Cmd("Regular", "[regular] Set regular of function to debug (none for all regulars)", new CmdArgsDelegate(CmdSetRegular),
				new OptionalArgument("regular", "Regular of function to debug (none for all regulars)"));

			Cmd setIndex = new Cmd("Index", "[index] Set index of function to debug (none for all indexes)", new CmdArgsDelegate(CmdSetIndex),
				new OptionalArgument("index", "Index of assigner function to debug (none for all indexes)"));

			Cmd show = new Cmd("Show", "Show the function currently being debugged (if tracing is on for SnapshotStorageGenericStorage)", new CmdDelegate(CmdShowState));

			CmdLevel sscmd = new CmdLevel("Generic", "SnapshotStorageGenericStorage diagnostics");

			sscmd.AddCmd(setName);
			sscmd.AddCmd(setAssignerRegularity);
			sscmd.AddCmd(setRegular);
			sscmd.AddCmd(setIndex);
			sscmd.AddCmd(show);

			Singleton<Interp>.Instance.FindOrAddLevel("AUTO", "Automation diagnostics").AddCmd(sscmd);
		}

		private static void CmdShowState()
		{
			Console.WriteLine("Debugging \"{0}\" {1} Regular:{2} Index:{3}", 
				s_debugName, 
				s_debugRegularity, 
				s_regular == -1 ? "-1 (ALL)" : s_regular.ToString(CultureInfo.InvariantCulture), 
				s_index == -1 ? "-1 (ALL)" : s_index.ToString(CultureInfo.InvariantCulture));
		}

		private static void CmdSetName(UserArgumentValues p)
		{
			p.GetValueForArgument("name", out s_debugName);
			CmdShowState();
		}

		private static void CmdSetRegularity(UserArgumentValues p)
		{
			p.GetEnumValueForArgument("regularity", out s_debugRegularity);
			CmdShowState();
		}

		private static void CmdSetRegular(UserArgumentValues p)
		{
			// Omitting the argument resets the filter to -1, matching all.
			if (p.ArgumentIsPresent("regular"))
				p.GetInt32ValueForArgument("regular", out s_regular);
			else
				s_regular = -1;

			CmdShowState();
		}

		private static void CmdSetIndex(UserArgumentValues p)
		{
			if (p.ArgumentIsPresent("index"))
				p.GetInt32ValueForArgument("index", out s_index);
			else
				s_index = -1;

			CmdShowState();
		}

		#endregion Class Debug

		#region State Variables

		/// <summary>
		/// Memento created by PrepareForFire, passed to the GF to playback the value.
		/// </summary>
		protected SnapshotGenericStorageMemento m_currentMemento;

		/// <summary>
		/// Memento created by StoreUpdate so that it can be updated and fired on FireToCrossfade.
		/// </summary>
		protected SnapshotGenericStorageMemento m_editMemento;


		/// <summary>
		/// True if there is something to fire, false if no changes were made before fire, so it doesn't call the
		/// load / fire code
		/// </summary>
		protected bool m_somethingToFire;

		/// <summary>
		/// True if dynamic automation should be applied to this function, otherwise false.
		/// Perhaps should have more granularity that this but initially handled whether
		/// a function should be part of "core automation" or apart from it. When applying
		/// automation objects should evaluate write sections as well as selected sections when applying
		/// changes. This should probably be done by passing in the automation object to apply
		/// to rather than just true/false...
		/// </summary>
		protected readonly AutoSection m_autoSection;

		/// <summary>
		/// True if storing into a snapshot is allowed by the current filter.
		/// </summary>
		protected bool m_storeAllowed = true;

		/// <summary>
		/// True if recalling from a snapshot is allowed by the current filter.
		/// </summary>
		protected bool m_recallAllowed = true;


		#region Storage Suspend

		/// <summary>
		/// True while playout of values into the function is blocked.
		/// </summary>
		private bool m_blockPlayout;

		/// <summary>
		/// Value to hold while storage is suspended.
		/// </summary>
		private ValueEventArgs m_suspendedValue;

		/// <summary>
		/// object used to lock when the storage suspend
		/// feature is enabled.
		/// </summary>
		private static readonly object s_suspendLock = new object();

		#endregion Storage Suspend

		#region DynamicAutomation

		/// <summary>
		/// Automation entity created by the property store automator when the storage is registered for dynamic automation.
		/// </summary>
		private IAutomatedEntity m_automatedEntity;

		/// <summary>
		/// Contains a list of instances of GF storage which should have dynamic automation turned on
		/// when the user requests it rather than defaulting to what the section is. This is intended
		/// to be used by functions similar to TransferMixer where the user needs to indicate correct
		/// dynamic automation settings.
		/// </summary>
		private static readonly Dictionary<SnapshotStorageGenericStorage, bool> s_dynamicAutomationRequests = new Dictionary<SnapshotStorageGenericStorage, bool>();

		/// <summary>
		/// Code wishing to participate in the property store automation system can register with
		/// SnapshotStorageGenericStorage as an IGenericStorageAutomator which is capable of creating
		/// IAutomatedEntity instances for SnapshotStorageGenericStorage.
		/// </summary>
		private static IGenericStorageAutomator s_genericStorageAutomator;

		private static bool s_sceneRecallAlwaysAppliesDynamicAutomationWrite;

		/// <summary>
		/// A notice which is fired whenever the user does anything which could
		/// be the start of writing automation... this is particularly used by
		/// shadow fade handling of console faders.
		/// </summary>
		private EventHandler userInput;

		#endregion DynamicAutomation

		/// <summary>
		/// Managed thread id passed to PrepareForFire.
		/// </summary>
		private int m_prepareForFireThreadId;

		#endregion State Variables

		#region Upgrade/Downgrade

		private static readonly List<ISnapshotStorageGenericStorageUpgrader> upgraders = new List<ISnapshotStorageGenericStorageUpgrader>();
		private static readonly List<ISnapshotStorageGenericStorageDowngrader> downgraders = new List<ISnapshotStorageGenericStorageDowngrader>();
		/// <summary>
		/// One name-keyed table per regularity, indexed by the enum value cast to int, so enum
		/// values must run from 0 without gaps; each table is created on first registration.
		/// </summary>
		private static readonly Dictionary<string, ISnapshotStorageGenericStorageUpgrader>[] upgradersByRegularity = new Dictionary<string, ISnapshotStorageGenericStorageUpgrader>[Enum.GetNames(typeof(AssignerRegularity)).Length];
		private static readonly Dictionary<string, ISnapshotStorageGenericStorageDowngrader>[] downgradersByRegularity = new Dictionary<string, ISnapshotStorageGenericStorageDowngrader>[Enum.GetNames(typeof(AssignerRegularity)).Length];

		#endregion Upgrade/Downgrade

		#region Constructors

		/// <summary>
		/// Creates a SnapshotStorageGenericStorage instance, which owns the passed genericFunction. It's constructor behaves in the standard
		/// way of slave/master generic functions, meaning it can masterDown and masterUp into child slaves.
		/// 
		/// Note that SnapshotStorageGenericStorage can be constructed multiple times as the assigner does an FFWD. Constructing may link the storage
		/// into the snapshot and property systems, so only code to properly link the storage into the snapshot system should
		/// occur in the constructor.
		/// </summary>
		/// <param name="genericFunction">The lib function which has just been constructed</param>
		/// <param name="autoSection">The autoSection this GF has been configured in config.top to belong to.</param>
		/// <param name="dynamicallyAutomateValue">A parameter indicating whether this instance should be added to the dynamic
		/// automation listings. In cases where a function is added to  the master, slave or inactive lists this value is not used
		/// and the section the autoSection parameter corresponds to is used. In the case of a function included on the "dynamic"
		/// list if this parameter is true then the function is dynamically
		/// automated by default (but you can still prevent it), if the parameter is false then the function only auto once you
		/// specifically choose to auto it.</param>
		public SnapshotStorageGenericStorage(GenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null)
			: base(genericFunction)
		{
			// Saved before registration because RegisterForDynamicAutomationIfRequired falls back
			// to this section when no explicit setting was recorded.
			m_autoSection = autoSection;

			// Only an explicit setting is recorded; it is consumed and removed the first time the
			// storage registers for automation.
			if (dynamicallyAutomateValue.HasValue && Options.Options.SupportsDynamicAutomation)
				lock (s_dynamicAutomationRequests)
					s_dynamicAutomationRequests.Add(this, dynamicallyAutomateValue.Value);
		}

		#endregion Constructors

		#region ISnapshottable additional member

		/// <summary>
		/// Gets the autoSection property.
		/// </summary>
		public AutoSection AutoSection { get { return m_autoSection; } }


		/// <summary>
		/// Suspend the use of storage on this leaf (storing and recalling)
		/// </summary>
		public bool SuspendStorage { get { return (m_suspendedValue != null); } }


		/// <summary>
		/// When true, store/recall calls will turn on/off the relevant
		/// sections on dynamic automation. Intended as a system wide flag
		/// to indicate that versions below 4.5 lacked this feature so backward
		/// compatibility is handled legacy style.
		/// </summary>
		public static bool SceneRecallAlwaysAppliesDynamicAutomationWrite { get { return s_sceneRecallAlwaysAppliesDynamicAutomationWrite; } set { s_sceneRecallAlwaysAppliesDynamicAutomationWrite = value; } }

		/// <summary>
		/// Any code wishing to participate in the property store automation system should
		/// use this method to register an IGenericStorageAutomator to create automation
		/// object instances when SnapshotStorageGenericStorage constructs.
		/// </summary>
		public static void RegisterGenericStorageAutomator(IGenericStorageAutomator genericStorageAutomator)
		{
			// Only one automator may be registered; a second call asserts and then replaces the
			// first.
			PriroraAssert.Assert(s_genericStorageAutomator == null, "Multiple calls to SnapshotStorageGenericStorage.RegisterGenericStorageAutomator");
			s_genericStorageAutomator = genericStorageAutomator;
		}

		/// <summary>
		/// Creates the automation entity for this storage when the registered automator says its
		/// regularity and section (or its explicit dynamic setting) should be automated.
		/// </summary>
		public void RegisterForDynamicAutomationIfRequired()
		{
			// A storage whose regularity is not automated, or with no automator, drops its explicit
			// setting unused, so the static dictionary does not keep it alive either.
			if (s_genericStorageAutomator != null && s_genericStorageAutomator.RegularityShouldBeAutomatedByDefault(GenericFunction.GenericAssignerFunction.Regularity))
			{
				bool automate;
				bool explicitlySet = false;

				lock (s_dynamicAutomationRequests)
				{
					if (s_dynamicAutomationRequests.TryGetValue(this, out automate))
					{
						// Removed once read so the static dictionary does not keep the storage
						// alive.
						s_dynamicAutomationRequests.Remove(this);
						explicitlySet = true;
					}
				}

				if (!explicitlySet)
					automate = s_genericStorageAutomator.AutoSectionShouldBeAutomatedByDefault(m_autoSection);

				if (automate)
					m_automatedEntity = s_genericStorageAutomator.BuildAutomatedEntity(this);
			}
			else
				lock (s_dynamicAutomationRequests)
					s_dynamicAutomationRequests.Remove(this);
		}

		#endregion ISnapshottable additional member

		#region Diagnostic assistance

		/// <summary>
		/// Describes the function (name, regularity, regular and index) for diagnostic output.
		/// </summary>
		private string DescribeFunction()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("\"").Append(GenericFunction.GenericAssignerFunction.Name).Append("\" ");
			sb.Append(GenericFunction.GenericAssignerFunction.Regularity).Append(" ");
			sb.Append(GenericFunction.GenericAssignerFunction.Regular).Append(" (");
			sb.Append(GenericFunction.GenericAssignerFunction.Index).Append(")");

			return sb.ToString();
		}

		public override string ToString()
		{
			return base.ToString() + "{" + DescribeFunction() + "}";
		}
		
		protected void DebugMe(string mess)
		{
			// Each -1 filter matches any regular or index; the name must match exactly and
			// case-sensitively.
			if (GenericFunction.GenericAssignerFunction.Regularity == s_debugRegularity)
				if (GenericFunction.GenericAssignerFunction.Regular == s_regular || s_regular == -1)
					if (GenericFunction.GenericAssignerFunction.Index == s_index || s_index == -1)
						if (string.Equals(GenericFunction.GenericAssignerFunction.Name, s_debugName, StringComparison.Ordinal))
							s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} (suspend {1}): \"{2}\"", DescribeFunction(), SuspendStorage, mess);
		}
		
		#endregion Diagnostic assistance

		#region Store Event

		/// <summary>
		/// Handles the storage of events from the GF. It switches between the 2 storage modes, forward (normal)
		/// mode, where the storage object is updated, but the GF object is left alone, and backward mode, where
		/// the GF object is updated with the storage object. Backward mode occurs when recall is being applied
		/// from the snapshot system. In addition, it updates the dynamic snapshot object of any current value
		/// changes.
		/// </summary>
		/// <param name="ungroupedVal">The temporal, ungrouped value returned from the GF.</param>
		/// <param name="valueOrigin">Tells us if the value has been supplied by recall.</param>
		public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
		{
			// An Unknown origin is reclassified: on the thread that ran PrepareForFire it is a
			// snapshot recall, on the automator's playback thread it is automation playback,
			// otherwise it stays a user change.
			if (valueOrigin == FunctionNewValueOrigin.Unknown)
				if (IsPreparedForFireOnThisThread)
					valueOrigin = FunctionNewValueOrigin.SnapshotRecall;
				else
				{
					int? threadId = s_genericStorageAutomator?.PlaybackThreadId;
					if (threadId.HasValue && (threadId == Thread.CurrentThread.ManagedThreadId))
						valueOrigin = FunctionNewValueOrigin.DynamicAutomationPlayback;
				}

			switch (valueOrigin)
			{
				// A recalled value is neither announced as user input nor allowed to clear
				// m_somethingToFire, so a pending Fire still plays out.
				case FunctionNewValueOrigin.SnapshotRecall:
					break;

				// Automation playback still raises UserInput so listeners such as shadow faders
				// follow the value, but m_somethingToFire is left alone.
				case FunctionNewValueOrigin.DynamicAutomationPlayback:
					RaiseUserInput(this, ungroupedVal);
					break;

				// A user change cancels any pending fire, so a later Fire does not overwrite what
				// the user has just set.
				default:
					m_somethingToFire = false;
					RaiseUserInput(this, ungroupedVal);
					break;
			}

			// If we ourselves control dynamic automation then add this event into the dynamic automation record unless the change being made
			// it itself as the result of playing back an automation event.
			if (m_automatedEntity != null)
				if ((valueOrigin != FunctionNewValueOrigin.DynamicAutomationPlayback) || ((!Loading && m_automatedEntity.InWrite())))
					if (m_suspendedValue == null)
						m_automatedEntity.AddEvent(ungroupedVal, false);
		}

		#endregion Store Event

		#region PlayoutValue

		/// <summary>
		/// Play the value 'ungroupedVal' back into the function, setting it all the way up the master GF chain using SetValue so
		/// all values (others which are not current) are set.
		/// 
		/// Its very important that we use SetValue, as the assigner caches went we use SetValue, and it is also important
		/// that this all the events relating to the SetValue can behave correctly and set their current storage value (like
		/// we do with the first SetValue).
		/// 
		/// Note that if a add reason is set in the storage (because of storage suspend)
		/// we don't playback the value until the add reason is removed again. We still
		/// record the reason (this allows for nested suspends where we have more than 1
		/// owner of the suspend functionality.
		/// </summary>
		/// <param name="ungroupedVal">The ungrouped value passed to us.</param>
		/// <param name="valueOrigin">Tells us if the value has been supplied by recall.</param>
		protected void PlayoutValue(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
		{
			// While playout is blocked the value is dropped entirely, not even held for a later
			// unsuspend.
			if (m_blockPlayout)
				return;

			bool hasReason = false;

			// The suspend check and the update of the held value happen under one lock so
			// SetSuspendStorage cannot clear the held value between them.
			lock (s_suspendLock)
			{
				if (m_suspendedValue != null)
				{
					// Just keep track of the passed in value - we want to do this even
					// within nested suspends.
					m_suspendedValue = ungroupedVal;
				}
				else
				{
					hasReason = true;
				}
			}

			// Only set the value if there is no suspend
			if (hasReason)
			{
				// If we are not recalling the value we really need to make sure
				// that something will happen...
				if (!GenericFunction.CurrentUngroupedValue.Equals(ungroupedVal))
				{
					// Loading stays true for the duration of SetValue so StoreEvent can tell
					// that the resulting events come from our own playout and not from the user.
					Loading = true;
					GenericFunction.SetValue(ungroupedVal, true, valueOrigin);
					Loading = false;
				}
				else
				{
					// When the function already holds the recalled value SetValue is skipped,
					// so the automation record is written directly instead; otherwise a recall to
					// an unchanged value would leave no automation event.
					if (valueOrigin == FunctionNewValueOrigin.SnapshotRecall)
						WriteRecalledValueToAutomation(ungroupedVal);
				}
			}
		}

		private void WriteRecalledValueToAutomation(ValueEventArgs ungroupedVal)
		{
			// Only applies when recall is configured to always write automation and this storage
			// owns an automation entity.
			if (m_automatedEntity != null && SceneRecallAlwaysAppliesDynamicAutomationWrite)
			{
				// When a recall has occurred, set the value in case it does not currently match the recalled value
				m_automatedEntity.AddEvent(ungroupedVal, false);
			}
		}

		/// <summary>
		/// Set/clear suspending use of storage on this leaf (storing and recalling).
		/// </summary>
		/// <param name="suspend">true to suspend storage, false to re-enable storage</param>
		public void SetSuspendStorage(bool suspend)
		{
			// If we have a suspend/not suspend status change
			if (suspend != SuspendStorage)
			{
				if (suspend)		// to suspend
				{
					// Store value to hold while storage is suspended
					lock (s_suspendLock)
					{
						// The value in force at suspend time is held and returned by
						// GetUngroupedValueToUse, so stores during the suspend see this value, not
						// live changes.
						m_suspendedValue = GenericFunction.CurrentUngroupedValue;
					}
				}
				else				// to unsuspend
				{
					// SetValue here replays the last value PlayoutValue recorded during the
					// suspend, so the function ends where recall left it rather than where the
					// user moved it.
					Loading = true;
					// Put the function back for its last recorded value (a call to PlayoutValue
					//   sets the value even though it is suspended).
					GenericFunction.SetValue(m_suspendedValue, false, FunctionNewValueOrigin.Unknown);
					// Stop using the stored value to hold while the storage is suspended
					lock (s_suspendLock)
					{
						// Cleared only after SetValue so SuspendStorage stays true while the
						// restore runs and StoreEvent does not add automation events for it.
						m_suspendedValue = null;
					}
					Loading = false;
				}
			}
		}

		/// <summary>
		/// This blocks output from this object propagating to any dynamic or snapshot system. This means that while the flag is enabled the object
		/// won't behave as storable and neither will it be part of automation, so you must set it (reset it) once you are done with it, else the
		/// LineOperation_GF would be wasted!!
		/// </summary>
		public void SetBlockPlayout(bool blockPlayout)
		{
			// No lock is taken; PlayoutValue reads this flag before touching the suspend lock.
			m_blockPlayout = blockPlayout;
		}

		/// <summary>
		/// Snap the stored current value of this leaf and return a memento containing both the value and how to reconnect the memento to
		/// this leaf.
		/// </summary>
		public ISnapshotMemento GetMemento()
		{
			// Uses the held value while suspended, so a memento taken during a suspend records the
			// pre-suspend value.
			return new SnapshotGenericStorageMemento(this, GetUngroupedValueToUse());
		}

		#endregion PlayoutValue

		#region Storage/Dynamic Automation "User Event" notifications

		/// <summary>
		/// Where there are multiple GFs needing to watch for actions of the user on one
		/// particular GF (such as shadow faders for Console Graphic faders) the UserInput
		/// event begins a series of notifications so all listeners detect that the user
		/// has started to move / "input" something.
		/// </summary>
		public event EventHandler UserInput
		{
			add
			{
				// Lock-free add: retry until no other thread replaced the handler between the read
				// and the CompareExchange.
				EventHandler priorHandler = userInput;
				EventHandler newHandler;
				do
				{
					newHandler = priorHandler;
					EventHandler updatedHandler = (EventHandler)Delegate.Combine(newHandler, value);
					priorHandler = Interlocked.CompareExchange(ref userInput, updatedHandler, newHandler);
				} while (priorHandler != newHandler);
			}
			remove
			{
				// Lock-free remove using the same compare-and-retry loop as add.
				EventHandler priorHandler = userInput;
				EventHandler newHandler;
				do
				{
					newHandler = priorHandler;
					EventHandler updatedHandler = (EventHandler)Delegate.Remove(newHandler, value);
					priorHandler = Interlocked.CompareExchange(ref userInput, updatedHandler, newHandler);
				} while (priorHandler != newHandler);
			}
		}

		private void RaiseUserInput(object sender, EventArgs e)
		{
			// The handler is read once, so a concurrent removal cannot null it between check and
			// call.
			userInput?.Invoke(sender, e);
		}

		#endregion Storage/Dynamic Automation "User Event" notifications

		#region ISnapshottable members

		void ISnapshottable.ClearCurrentMemento()
		{
			m_currentMemento = null;
			m_somethingToFire = false;
			// The verbose check avoids building the message and walking DebugMe's filter when
			// tracing is off.
			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				DebugMe("ClearCurrentMemento.");
		}

		void ISnapshottable.ClearEditMemento()
		{
			m_editMemento = null;
			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				DebugMe("ClearEditMemento.");
		}

		/// <summary>
		/// This method returns the value to use. Normally it returns GenericFunction.CurrentUngroupedValue
		/// but if storage is suspended it will return the value which was in force when storage was suspended.
		/// Base class will call this when you want to use the underlying function value, you can ignore this
		/// method and just use GenericFunction.CurrentUngroupedValue if you need always need whatever the current
		/// value actually is, for instance in deciding an update value for a dictionary style collection.
		/// </summary>
		protected ValueEventArgs GetUngroupedValueToUse()
		{
			return m_suspendedValue ?? GenericFunction.CurrentUngroupedValue;
		}


		/// <summary>
		/// Performs a relative store by setting an instance of an eulerian subclass (such as
		/// PositionEventArgs) representing the difference between current value and snapshot value.
		/// It always need to hold at least two Memento objects, the current and the most recent.
		/// </summary>
		protected virtual void RelativeUpdate(ISnapshot snapShot)
		{
			// Relative store falls back to an absolute copy here; derived classes override to
			// store a difference.
			ValueEventArgs v = GetUngroupedValueToUse();
			if (m_editMemento != null)
			{
				// A clone is stored so later changes to the live value cannot alter the edit
				// memento by reference.
				m_editMemento.Value = (ValueEventArgs)((AssignerArgs)v).Clone();

				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
					DebugMe(String.Format("Default StoreModifyRel: Modify: Current is [{0}] Snap is [{1}]", v, m_editMemento.Value));
			}
			else
			{
				// The new edit memento is both added to the snapshot and kept, so the next
				// relative store modifies it in place.
				snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, v));

				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
					DebugMe(String.Format("Default StoreModifyRel: Adding: Current is [{0}] Init is [{1}] modifyMemento[{2}]", v, GenericFunction.InitValue, m_editMemento.Value));
			}
		}

		/// <summary>
		/// Gets the current InitValue this storage should be using.
		/// </summary>
		/// <returns>InitValue typed as ValueEventArgs</returns>
		public ValueEventArgs GetFunctionInitValue()
		{
			return GenericFunction.InitValue;
		}

		/// <summary>
		/// Gets the current current ungroup value, for use by the snapshot editor.
		/// </summary>
		/// <returns>Ungrouped Value</returns>
		public ValueEventArgs GetFunctionCurrentUngroupedValue()
		{
			return GenericFunction.CurrentUngroupedValue;
		}
		
		/// <summary>
		/// Gets the automation object, should only be called by the automated entity tester tool.
		/// </summary>
		public IAutomatedEntity GetAutomatedEntity()
		{
			return m_automatedEntity;
		}

		/// <summary>
		/// Inject a value into this function as though it were recally from snapshot or dynamic automation.
		/// </summary>
		/// <param name="recalledValue">Value to apply.</param>
		public void ApplyAutomationPlayoutValue(ValueEventArgs recalledValue)
		{
			PlayoutValue(recalledValue, FunctionNewValueOrigin.DynamicAutomationPlayback);
		}

		void ISnapshottable.StoreInSnapshot(ISnapshot snapshot, StoreMode storeMode, ISnapshotFilter filter)
		{
			ValueEventArgs v = GetUngroupedValueToUse();
			bool storeAllowed = m_storeAllowed;

			// A supplied filter overrides the filter set earlier through SetFilter for this one
			// store.
			if (filter != null)
				storeAllowed = filter.Store(GenericFunction.GenericAssignerFunction.Regular, GenericFunction.GenericAssignerFunction.Regularity, ((SnapshotStorageGenericStorage)GenericFunction.GenericStorage).m_autoSection);

			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				DebugMe(String.Format("{0}: storeAllowed [{1}] ({2})", storeMode, storeAllowed, (filter == null ? "No filter supplied" : "Using supplied filter")));

			if (storeAllowed == false)
				return;

			// Only values differing from InitValue get a memento; a function at its init value is
			// represented by no memento, which Fire treats as "play InitValue".
			if (storeMode == StoreMode.StoreNewCurrent)								// Store changes from Init to Current value and normally from some current memento
			{																				//	to Current value
				SnapshotGenericStorageMemento vmemento = null;

				if (v.Equals(GenericFunction.InitValue) == false)
				{
					snapshot.Add(vmemento = new SnapshotGenericStorageMemento(this, v));

					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("{0}: Adding: Current to store is [{1}] Init is [{2}] Memento [{3}]", storeMode, v, GenericFunction.InitValue, vmemento.Value));
					
				}
					
				// Always assigned, including to null, so a function back at its init value no
				// longer points at a stale memento.
				m_currentMemento = vmemento;	// NB : necessary to set the current memento especially on a full hub store
			}
			else if ((storeMode == StoreMode.StoreNewAll) || (storeMode == StoreMode.StoreNewAllOrDefault))	// Set everything in the snapshot from the current values of the crosspoint, and normally left out at default
			{
				// StoreNewAll stores every function; StoreNewAllOrDefault leaves out those still
				// at InitValue.
				if ((v.Equals(GenericFunction.InitValue) == false) || (storeMode == StoreMode.StoreNewAll))	// Always store if StoreNewAll used
				{
					SnapshotGenericStorageMemento vmemento;
					snapshot.Add(vmemento = new SnapshotGenericStorageMemento(this, v));

					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("{0}: Adding: Current to store is [{1}] Init is [{2}] Memento [{3}]", storeMode, v, GenericFunction.InitValue, vmemento.Value));
				}
			}
			else if (storeMode == StoreMode.StoreUpdateCurrent)						// Update stored memento to current value IFF its got a current memento, else add it as a new memento. Normally called
			{																				// from a flush from the Designer or on joining a session (after a NewSnapshot)
				// With a current memento it is updated in place; without one a memento is only
				// added if the value has left InitValue.
				if (m_currentMemento != null)
				{
					if (m_currentMemento.Value.Equals(v) == false)					// Only update if memento and function are out of sync
					{
						if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
							DebugMe(String.Format("StoreUpdate: Modify: Current to store is [{0}] Snap is [{1}]", v, m_currentMemento.Value));

						m_currentMemento.Value = (ValueEventArgs)((AssignerArgs)v).Clone();	// Need to make the copy here, because if we just put in a reference
						// to CurrentUngroupedValue  then when the next storeEvents come in
						// from a move they automatically change the Memento (because its a reference 
						// to the same thing) and hence there is no differential to test.

						if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
							DebugMe(String.Format("StoredUpate: Modify: m_memento now [{0}]", m_currentMemento.Value));
					}
				}
				else if (v.Equals(GenericFunction.InitValue) == false)			// We don't have a current memento, meaning we are at init value already, or
				{																// past (definitely past) the point where we were asked for a copy of the init memento
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("StoreUpdate: Adding: Current to store is [{0}] Init is [{1}]", v, GenericFunction.InitValue));
					
					snapshot.Add(m_currentMemento = new SnapshotGenericStorageMemento(this, v));
				}
			}
			else if (storeMode == StoreMode.StoreChangesFromCurrent)					// Store changes from current value to current value. Used by some functions to add a memento immediately. Normally called
			{																				// from a flush on the Designer hub, when adding crosspoints from a TBMv3 input etc.. Normally used 
																							// for functions which aren't snapshottable, but do need a memento added to snapshot (so that they 
																							// reflect back from an incoming snapshot).
				SnapshotGenericStorageMemento memento = m_currentMemento;
				// Unlike StoreUpdateCurrent this adds a new memento each time and never moves
				// m_currentMemento.
				if (memento != null)
				{
					if (memento.Value.Equals(v) == false)
						snapshot.Add(new SnapshotGenericStorageMemento(this, v));
				}
				else if (v.Equals(GenericFunction.InitValue) == false)
				{
					snapshot.Add(new SnapshotGenericStorageMemento(this, v));
				}
			}
			else if (storeMode == StoreMode.StoreModifyAbs)							// Modify snapshot and current memento, used mainly by Modify Lib
			{																				// GFs to update the memento and store value.
				// Absolute modify writes into the edit memento, creating and adding it when
				// absent.
				if (m_editMemento != null)
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("StoreModifyAbs: Modify: Current to store is [{0}] Snap is [{1}]", v, m_editMemento.Value));

					m_editMemento.Value = (ValueEventArgs)((AssignerArgs)v).Clone();
				}
				else
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("StoreModifyAbs: Adding: Current to store is [{0}] Init is [{1}]", v, GenericFunction.InitValue));
					
					snapshot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, v));
				}
			}
			else if (storeMode == StoreMode.StoreModifyRel)									// Modify snapshot and current memento, used mainly by Modify Lib GFs (e.g. modify)
			{																						// to create a memento, if it doesn't already have one..
				RelativeUpdate(snapshot);
			}
			else if (storeMode == StoreMode.StoreModifyCurAbs)								// Modify current memento only.
			{
				// Same as StoreModifyAbs but targets the current memento instead of the edit
				// memento.
				if (m_currentMemento != null)
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("StoreModifyCurAbs: Modify: Current to store is [{0}] Snap is [{1}]", v, m_currentMemento.Value));

					m_currentMemento.Value = (ValueEventArgs)((AssignerArgs)v).Clone();
				}
				else
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("StoreModifyCurAbs: Adding: Current to store is [{0}] Init is [{1}]", v, GenericFunction.InitValue));
					
					snapshot.Add(m_currentMemento = new SnapshotGenericStorageMemento(this, v));
				}
			}
			else
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Unknown store mode {0}", storeMode);
			}
		}

		void ISnapshottable.PendingChanges(ref bool changes, ISnapshotFilter filter, PendingChangesMode mode)
		{
			bool storeAllowed = m_storeAllowed;
			
			if (filter != null)
				storeAllowed = filter.Store(GenericFunction.GenericAssignerFunction.Regular, GenericFunction.GenericAssignerFunction.Regularity, m_autoSection);

			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				DebugMe(String.Format("PendingChanges changes: storeAllowed [{0}] ({1})", storeAllowed, (filter == null ? "No filter supplied" : "Using supplied filter")));

			if (storeAllowed == false)
				return;

			// The value is only read after the filter check so a filtered-out function never
			// reports changes.
			ValueEventArgs v = GetUngroupedValueToUse();
			SnapshotGenericStorageMemento memento = m_currentMemento;

			// From the current snapshot a change means the value differs from the current memento,
			// or from InitValue when there is none, matching what StoreUpdateCurrent would write.
			if (mode == PendingChangesMode.FromCurrentSnapshot)
			{
				if (memento != null)							// We are going to call store update so we might add something
				{
					if (memento.Value.Equals(v) == false)		// into the dump or update a current memento if present, we only
						changes = true;						// really care if it would change the current memento.
				}
				else
				{
					// changes is only ever set true here, never false, so callers can accumulate
					// the result across many storages.
					if (v.Equals(GenericFunction.InitValue) == false)
						changes = true;
				}
			}
			else
			{
				// In other modes only a departure from InitValue counts as a pending change.
				if (v.Equals(GenericFunction.InitValue) == false)
					changes = true;
			}

			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				DebugMe(String.Format("PendingChanges changes:[{0}] Cur val:[{1}] Memento:[{2}]", changes, v, m_currentMemento));
		}

		/// <summary>
		/// A property specifying which thread we are on.
		/// </summary>
		private int PrepareForFireThreadId { get { return m_prepareForFireThreadId; } set { m_prepareForFireThreadId = value; } }

		/// <summary>
		/// Reset order matters: the memento is cleared and m_somethingToFire set false before the
		/// recall filter decides, so a filtered-out function fires nothing.
		/// </summary>
		void ISnapshottable.PrepareForFire(int threadId)
		{
			// Reset the memento
			m_currentMemento = null;

			// If true then in StoreEvent we ignore the value retrieved from the GF, if false
			// we transfer the detached value to the GF.
			m_somethingToFire = false;
			// Recorded so StoreEvent can recognise values arriving on the recall thread as
			// SnapshotRecall.
			PrepareForFireThreadId = threadId;

			if (m_recallAllowed)
				m_somethingToFire = true;

			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				DebugMe(String.Format("PrepareForFire: Something to fire set to {0}", m_somethingToFire));
		}

		/// <summary>
		/// Used to indicate that we are "preparedForFire" but this is a "return the value we
		/// were played out" step as the result of changing between master and slave or between
		/// linked or unlinked switch.
		/// </summary>
		public bool IsPreparedForFireOnThisThread { get { return (Thread.CurrentThread.ManagedThreadId == PrepareForFireThreadId); } }

		/// <summary>
		/// With no current memento the function is returned to InitValue, since a missing memento
		/// means the stored value was the init value.
		/// </summary>
		void ISnapshottable.Fire()
		{
			// m_somethingToFire is false if recall was filtered out or the user changed the value
			// after PrepareForFire.
			if (m_somethingToFire)
			{
				if (m_currentMemento != null)
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("Fire: Playout current memento value {0}", m_currentMemento.Value));
					
					PlayoutValue(m_currentMemento.Value, FunctionNewValueOrigin.SnapshotRecall);
				}
				else
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("Fire: Playout init value {0}", GenericFunction.InitValue));

					PlayoutValue(GenericFunction.InitValue, FunctionNewValueOrigin.SnapshotRecall);
				}
			}
		}

		/// <summary>
		/// Indicate that this function should participate in a crossfade from its current value to its current
		/// memento value.
		/// </summary>
		/// <param name="crossfadeCollection">A collection to add this function to as a candidate for SwitchAt</param>
		/// <param name="filterArgs">A set of (optional) filter args to check before participation in the crossfade</param>
		protected virtual void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
		{
			// Without filter args the function's own regularity and regular are used; with them
			// the caller's values replace both.
			if (filterArgs == null)
				crossfadeCollection.Add(GenericFunction.GenericAssignerFunction.Regularity, GenericFunction.GenericAssignerFunction.Regular, m_autoSection, this, TransitionStyle.SwitchAt);
			else
				crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, m_autoSection, this, TransitionStyle.SwitchAt);
		}

		/// <summary>
		/// Moves the function part way through a crossfade to its recalled value. A storage that
		/// cannot fade switches to the value once the fade completes.
		/// </summary>
		public virtual void FirePercentage(double percentage)
		{
			if (percentage >= 1)
				((ISnapshottable)this).Fire();
		}

		void ISnapshottable.FireToCrossfade(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
		{
			if (m_somethingToFire)
			{
				// The target mirrors Fire: current memento value, or InitValue when no memento was
				// injected.
				ValueEventArgs val = (m_currentMemento != null) ? m_currentMemento.Value : GenericFunction.InitValue;

				// Check that theres a point to crossfade the value, if the startup value is identical to the finish value,
				// then theres no point since crossfading is only interpolated from one value to another. If we remove this
				// then for a crossfade from a value to the same value across a snapshot boundary this function will jump
				// to the target value rather than maintaining its value.
				bool crossfadeThisContent = !GenericFunction.CurrentUngroupedValue.Equals(val);
				// A function already at the target is kept out of the crossfade, so it does not
				// jump when crossing a snapshot boundary; its automation write is handled by
				// WriteRecalledValueToAutomation instead.
				if (crossfadeThisContent)
				{
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe("FireToCrossfade: Add to the crossfade collection...");

					AddToCrossfadeCollection(crossfadeCollection, filterArgs);
				}
				else
				{
					WriteRecalledValueToAutomation(val);
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						DebugMe(String.Format("FireToCrossfade: Not adding to the crossfade collection as already at value... {0}", val));
				}
			}
		}

		void ISnapshottable.FireEditMemento()
		{
			if (m_editMemento != null)
				PlayoutValue(m_editMemento.Value, FunctionNewValueOrigin.SnapshotRecall);
		}

		void ISnapshottable.SetFilter(ISnapshotFilter filter, FilterSetMode mode, SnapshotFilterArgs filterArgs) 
		{
			// Store and recall permissions are kept separately, so FilterSetMode.Store leaves
			// m_recallAllowed unchanged and vice versa.
			if (mode == FilterSetMode.Store || mode == FilterSetMode.Both)
			{
				m_storeAllowed = filter.Store(
					filterArgs == null ? GenericFunction.GenericAssignerFunction.Regular : filterArgs.Regular, 
					filterArgs == null ? GenericFunction.GenericAssignerFunction.Regularity : filterArgs.Regularity, 
					m_autoSection);

				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
					DebugMe(String.Format("SetFilter: m_storeAllowed set to {0}", m_storeAllowed));
			}

			if (mode == FilterSetMode.Recall || mode == FilterSetMode.Both)
			{
				m_recallAllowed = filter.Recall(
					filterArgs == null ? GenericFunction.GenericAssignerFunction.Regular : filterArgs.Regular, 
					filterArgs == null ? GenericFunction.GenericAssignerFunction.Regularity : filterArgs.Regularity, 
					m_autoSection);

				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
					DebugMe(String.Format("SetFilter: m_recallAllowed set to {0}", m_recallAllowed));
			}
		}

		#endregion ISnapshottable members

		#region Upgrade Static Controllers

		#region Staging

		public static void UpgradeStarts(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
		{
			foreach (ISnapshotStorageGenericStorageUpgrader upgrader in upgraders)
				upgrader.UpgradeStarts(snapshot);
		}

		public static void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
		{
			foreach (ISnapshotStorageGenericStorageUpgrader upgrader in upgraders)
				upgrader.UpgradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
		}

		#endregion

		/// <summary>
		/// Signals to all downgraders that we have started downgrading a snapshot
		/// </summary>
		/// <param name="snapshot">Pointer to the snapshot our downgraders are going to be messing around with</param>
		public static void DowngradeStarts(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
		{
			foreach (ISnapshotStorageGenericStorageDowngrader downgrader in downgraders)
				downgrader.DowngradeStarts(snapshot);
		}

		/// <summary>
		/// Signals to all downgraders that we are done downgrading a snapshot.
		/// </summary>
		/// <param name="snapshot">Pointer to the snapshot our downgraders are going to be messing around with</param>
		/// <param name="automationVersion"></param>
		/// <param name="upgradeDowngradeMetadata"></param>
		public static void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
		{
			foreach (ISnapshotStorageGenericStorageDowngrader downgrader in downgraders)
				downgrader.DowngradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
		}

		private static void UpgradeOrDowngradeMemento(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, SnapshotGenericStorageMemento memento)
		{
			// Lookup is by the memento's regularity, then its name; with no table for that
			// regularity nothing is run.
			if (upgradeDowngrade == UpgradeDowngrade.Upgrade)
			{
				lock (upgradersByRegularity)
				{
					if (upgradersByRegularity[(int)memento.Regularity] == null)
						return;

					ISnapshotStorageGenericStorageUpgrader upgrader;
					if (upgradersByRegularity[(int)memento.Regularity].TryGetValue(memento.Name, out upgrader))
						upgrader.UpgradeMemento(snapshot, automationVersion, memento);
				}
			}
			else if (upgradeDowngrade == UpgradeDowngrade.Downgrade)
			{
				lock (downgradersByRegularity)
				{
					if (downgradersByRegularity[(int)memento.Regularity] == null)
						return;

					ISnapshotStorageGenericStorageDowngrader downgrader;
					if (downgradersByRegularity[(int)memento.Regularity].TryGetValue(memento.Name, out downgrader))
						downgrader.DowngradeMemento(snapshot, automationVersion, memento);
				}
			}

			return;
		}

		private static void AddUpgrader(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity regularity)
		{
			lock (upgradersByRegularity)
			{
				if (upgradersByRegularity[(int)regularity] == null)
					upgradersByRegularity[(int)regularity] = new Dictionary<string, ISnapshotStorageGenericStorageUpgrader>();

				// Dictionary.Add throws if the same name is registered twice for one regularity.
				upgradersByRegularity[(int)regularity].Add(name, upgrader);
			}
		}

		/// <summary>
		/// Registers a generic upgrader to a given GenericLib function name and regularity. The upgrader
		/// will then go and upgrade compatible memento's that are included in the snapshot for you.
		/// NOTE: The function name given in the attribute <b>MUST</b> correspond to a single static upgrade method in your class.
		/// </summary>
		/// <param name="upgrader">A pointer to your IGenericLibDowngrader object that can apply the upgrade on your snapshot</param>
		/// <param name="name">Function name you would like your atttribute to apply to</param>
		/// <param name="regularity">Function regularity you would like your upgrade to apply to</param>
		public static void RegisterUpgrader(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity? regularity = null)
		{
			// Each upgrader appears once in the staging list even if registered under several
			// names.
			lock (upgraders)
			{
				if (!upgraders.Contains(upgrader))
					upgraders.Add(upgrader);
			}

			// A null regularity registers the upgrader under the name for every regularity value.
			if (regularity != null)
				AddUpgrader(upgrader, name, (AssignerRegularity)regularity);
			else
				foreach (AssignerRegularity assignerRegularity in Enum.GetValues(typeof(AssignerRegularity)))
					AddUpgrader(upgrader, name, assignerRegularity);
		}

		private static void AddDowngrader(ISnapshotStorageGenericStorageDowngrader downgrader, string name, AssignerRegularity regularity)
		{
			lock (downgradersByRegularity)
			{
				if (downgradersByRegularity[(int)regularity] == null)
					downgradersByRegularity[(int)regularity] = new Dictionary<string, ISnapshotStorageGenericStorageDowngrader>();

				// Dictionary.Add throws if the same name is registered twice for one regularity.
				downgradersByRegularity[(int)regularity].Add(name, downgrader);
			}
		}

		/// <summary>
		/// Registers a generic downgrader to a given GenericLib function name and regularity. The downgrader
		/// will then go and downgrade compatible memento's that are included in the snapshot for you.
		/// NOTE: The function name given in the attribute <b>MUST</b> correspond to a single static downgrade method in your class.
		/// </summary>
		/// <param name="downgrader">A pointer to your IGenericLibDowngrader object that can apply the downgrade on your snapshot</param>
		/// <param name="name">Function name you would like your attribute to apply to</param>
		/// <param name="regularity">Function regularity you would like your downgrade to apply to</param>
		public static void RegisterDowngrader(ISnapshotStorageGenericStorageDowngrader downgrader, string name, AssignerRegularity? regularity = null)
		{
			lock (downgraders)
			{
				if (!downgraders.Contains(downgrader))
					downgraders.Add(downgrader);
			}

			// A null regularity registers the downgrader under the name for every regularity
			// value.
			if (regularity != null)
				AddDowngrader(downgrader, name, (AssignerRegularity)regularity);
			else
				foreach (AssignerRegularity assignerRegularity in Enum.GetValues(typeof(AssignerRegularity)))
					AddDowngrader(downgrader, name, assignerRegularity);
		}

		#endregion Upgrade/Downgrade

		#region SnapshotGenericStorageMemento
		[DataContract, ProtoContract]
		public class SnapshotGenericStorageMemento : ISnapshotMemento, ICloneable
		{
			#region Constants

            /// <summary>
            /// A wildcard regular number which is also used internally to represent "there is no regular
            /// to show" when a value must be passed.
            /// </summary>
			public const int WildcardRegular = -1;

			/// <summary>
			/// A wild card value which matches any regularity
			/// </summary>
			public const AssignerRegularity WildcardRegularity = 0;

			/// <summary>
			/// A wildcard regular number which is also used internally to represent "there is no index
			/// to show" when a value must be passed
			/// </summary>
			public const int WildCardIndex = -1;

			#endregion Constants

			#region Serialized Data

			/// <summary>
			/// The actual value within the memento
			/// </summary>
			[DataMember, ProtoMember(1)]
			private ValueEventArgs m_value;

			/// <summary>
			/// ProtoBuf - Stores the functions name
			/// </summary>
			[ProtoMember(2), DataMember]
			private string m_name;

			/// <summary>
			/// ProtoBuf - Stores the functions regular number
			/// </summary>
			[DataMember, ProtoMember(3)]
			private int m_regular;

			/// <summary>
			/// ProtoBuf - Stores the functions regularity
			/// </summary>
			[DataMember, ProtoMember(4)]
			private AssignerRegularity m_regularity;

			/// <summary>
			/// ProtoBuf - Stores the functions index number
			/// </summary>
			[DataMember, ProtoMember(5)]
			private int m_index;

			/// <summary>
			/// ProtoBuf - Stores the target autosection for this memento, typically taken from the generic function.
			/// </summary>
			[ProtoMember(6), DataMember]
			private AutoSection m_autoSection;

			#endregion Serialized Data

			#region Private Data

			/// <summary>
			/// Pointer to the Generic Storage object the memento is connected to (if connected)
			/// </summary>
			private SnapshotStorageGenericStorage m_genericStorage;

			/// <summary>
			/// For upgrade/downgrade, this is simple a version number, so we can stop upgrading once we hit
			/// the current version.
			/// </summary>
			private int visitorId;

			#endregion Private Data

			#region Constructors

			/// <summary>
			/// A new Memento not yet connected to a SnapshotStorageGenericStorage object.
			/// </summary>
			public SnapshotGenericStorageMemento()
			{
			}

			/// <summary>
			/// Constructor of new Memento. Creates a memento from some function storage (snapshotGenericStorage),
			/// memento value and lib function name /regularity.
			/// </summary>
			/// <param name="snapshotGenericStorage">Pointer to the Generic Storage object the memento is connected to</param>
			/// <param name="mementoValue">subclass of ValueEventArgs which holds the snapshot</param>
			public SnapshotGenericStorageMemento(SnapshotStorageGenericStorage snapshotGenericStorage, ValueEventArgs mementoValue)
			{
				// Null is rejected because every memento consumer compares or clones Value without
				// a null check.
				if (mementoValue == null)
					throw new ArgumentException("Memento value must be a ValueEventArgs - it can't be null.");

				m_genericStorage = snapshotGenericStorage;
				// Cloned so later changes to the function's live value do not alter the stored
				// memento.
				m_value = (ValueEventArgs)((AssignerArgs)mementoValue).Clone();
				m_name = m_genericStorage.GenericFunction.GenericAssignerFunction.Name;
				m_regular = m_genericStorage.GenericFunction.GenericAssignerFunction.Regular;
				m_regularity = m_genericStorage.GenericFunction.GenericAssignerFunction.Regularity;
				m_index = m_genericStorage.GenericFunction.GenericAssignerFunction.Index;
				m_autoSection = m_genericStorage.m_autoSection;
			}
            #endregion Constructors

			#region Properties

            /// <summary>
            /// Gets/sets the ValueEventArgs snapshot value object.
            /// </summary>
			public ValueEventArgs Value { get { return m_value; } set { if (value == null) throw new ArgumentException("Value must be a ValueEventArgs - it can't be null."); m_value = value; } }

			/// <summary>
			/// Gets/setes the VisitorId
			/// </summary>
			public int VisitorId { get { return visitorId; } set { visitorId = value; } }
			
			/// <summary>
			/// Gets/sets the GF Name.
			/// </summary>
            public string Name { get { return m_name; } set { m_name = value; } }

			/// <summary>
			/// Gets/sets the GF regular number.
			/// </summary>
            public int Regular { get { return m_regular; } set { m_regular = value; } }

			/// <summary>
			/// Gets/sets the Regularity.
			/// </summary>
            public AssignerRegularity Regularity { get { return m_regularity; } set { m_regularity = value; } }

			/// <summary>
			/// Gets/sets the index number.
			/// </summary>
            public int Index { get { return m_index; } set { m_index = value; } }

			/// <summary>
			/// Gets/sets whether dynamic automation can automate this function or not
			/// </summary>
			public AutoSection AutoSection { get { return m_autoSection; } set { m_autoSection = value; } }
			#endregion Properties

			#region ISnapshotMemento Methods

			/// <summary>
            /// Creates a copy of the generic snapshot memento.
			/// </summary>
			public object Clone()
			{
				SnapshotGenericStorageMemento memento = new SnapshotGenericStorageMemento();
				memento.m_genericStorage = m_genericStorage;
				// The value is deep-cloned while the storage link is shared, so the clone
				// reconnects to the same function.
				memento.m_value = (ValueEventArgs)((AssignerArgs)m_value).Clone();
				memento.m_name = m_name;
				memento.m_regular = m_regular;
				memento.m_regularity = m_regularity;
				memento.m_index = m_index;
				memento.m_autoSection = m_autoSection;
				return memento;
			}

			/// <summary>
			/// See ISnapshotMemento.SameIdentity.
            /// </summary>
			public bool SameIdentity(ISnapshotMemento memento, bool excludeRegular)
			{
				SnapshotGenericStorageMemento otherMemento = memento as SnapshotGenericStorageMemento;

				if (otherMemento != null)
				{
					// Wildcards are honoured only on the other memento, so matching is not
					// symmetric: a wildcard here does not match a concrete other.
					if (((m_regular == otherMemento.m_regular) || excludeRegular || (otherMemento.m_regular == WildcardRegular)) &&
						((m_index == otherMemento.m_index) || (otherMemento.m_index == WildCardIndex)) &&
						((m_regularity == otherMemento.m_regularity) || (otherMemento.m_regularity == WildcardRegularity)) &&
						(String.Equals(m_name, otherMemento.m_name, StringComparison.Ordinal)))
						return true;
				}

				return false;
			}

			/// <summary>
			/// See ISnapshotMemento.SameIdentityAndValue.
			/// </summary>
			public bool SameIdentityAndValue(ISnapshotMemento memento, string diagPreamble = null)
			{
				if (diagPreamble != null) Console.WriteLine("{0}SnapshotStorage SameIdentityAndValue checking {1} against {2}", diagPreamble, this, memento);

				SnapshotGenericStorageMemento otherMemento = memento as SnapshotGenericStorageMemento;
				if (otherMemento == null)
				{
					if (diagPreamble != null) Console.WriteLine("{0}SnapshotStorage - Types differ.", diagPreamble);
					return false;
				}

				if (!SameIdentity(memento, false))
				{
					if (diagPreamble != null) Console.WriteLine("{0}SnapshotStorage - Identities differ.", diagPreamble);
					return false;
				}

				// Identity is compared with regular included, so a memento for another regular
				// never counts as equal even with equal values.
				if (!m_value.Equals(otherMemento.Value))
				{
					if (diagPreamble != null) Console.WriteLine("{0}SnapshotStorage - Values differ.", diagPreamble);
					return false;
				}

					// Values are the same! Return true.
				if (diagPreamble != null) Console.WriteLine("{0}SnapshotStorage - same so returning true.",diagPreamble);
					return true;
			}

			/// <summary>
			/// See ISnapshotMemento.InjectIncoming.
			/// </summary>
			public void InjectIncoming()
			{
				if (m_genericStorage != null)
				{
					// The incoming memento becomes the one Fire plays out.
					m_genericStorage.m_currentMemento = this;

					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						m_genericStorage.DebugMe(String.Format("InjectIncoming {0}", this));
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, "InjectIncoming: NULL generic storage!");
				}
			}

			/// <summary>
			/// See ISnapshotMemento.SetCurrentMemento.
			/// </summary>
			public void SetCurrentMemento()
			{
				if (m_genericStorage != null)
				{
					m_genericStorage.m_currentMemento = this;

					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						m_genericStorage.DebugMe(String.Format("SetCurrentMemento {0}", this));
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, "SetCurrentMemento: NULL generic storage!");
				}
			}

			/// <summary>
			/// See ISnapshotMemento.ClearSnapshottablesCurrentMemento.
			/// </summary>
			public void ClearSnapshottablesCurrentMemento()
			{
				if (m_genericStorage != null)
				{
					((ISnapshottable)m_genericStorage).ClearCurrentMemento();

					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						m_genericStorage.DebugMe(String.Format("ClearSnapshottablesCurrentMemento calls ClearCurrentMemento"));
				}
			}

			/// <summary>
			/// See ISnapshotMemento.Reconnect.
			/// </summary>
			public void Reconnect(bool tryReconnectSlaves)
			{
				ReconnectToThis(m_regular, m_regularity);
			}

			/// <summary>
			/// Allows you reconnect the memento to an arbitrary Function.
			/// </summary>
			/// <param name="regular">The regular number of the function to reconnect to</param>
			/// <param name="regularity">The regularity of the function to reconnect to</param>
			/// <param name="warningNotExpected">Set false if a failure to reconnect to the target is possible (for instance, two chassis), so the error will not be reported</param>
			public void ReconnectToThis(int regular, AssignerRegularity regularity, bool warningNotExpected = true)
			{
				// Already linked to the requested function, so no lookup is needed.
				if ((m_genericStorage != null) && (m_genericStorage.GenericFunction.GenericAssignerFunction.Regular == regular) && (m_genericStorage.GenericFunction.GenericAssignerFunction.Regularity == regularity))
					return;

				// The old link is dropped first, so a failed lookup leaves the memento
				// disconnected rather than pointing at the wrong function.
				m_genericStorage = null;

				if (Value == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "ReconnectToThis failed for memento {0} (reg:{1} regularity:{2}) as Value is NULL!", this, regular, regularity);
					return;
				}

				// The function is looked up by the memento's own name and index but the requested
				// regular and regularity.
				GenericAssignerFunction gf = ((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(m_name, regularity, regular, m_index) as GenericAssignerFunction;

				if (gf != null)
					m_genericStorage = gf.GenericFunction.GenericStorage as SnapshotStorageGenericStorage;

				if (m_genericStorage == null)
				{
					if (warningNotExpected)
						s_trace.TraceEvent(TraceEventType.Error, 0, "ReconnectToThis failed for memento {0} (reg:{1} regularity:{2})", this, regular, regularity);
					return;
				}
				
				// Force this in case the memento is serialized from some
				// old machine, i.e. when the same name/reg is automated
				// tweek the dynamic automation flags.
				m_autoSection = m_genericStorage.m_autoSection;
			}


			/// <summary>
			/// See ISnapshotMemento.UpgradeDowngrade.
			/// </summary>
			public void UpgradeDowngrade(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
			{
				UpgradeOrDowngradeMemento(snapshot, automationVersion, upgradeDowngrade, this);
			}

			/// <summary>
			/// See ISnapshotMemento.InjectForEdit.
			/// </summary>
			public void InjectForEdit()
			{
				if (m_genericStorage != null)
					m_genericStorage.m_editMemento = this;
			}

			/// <summary>
			/// See ISnapshotMemento.FireEditMemento.
			/// </summary>
			public void FireEditMemento()
			{
				if (m_genericStorage != null)
					((ISnapshottable)m_genericStorage).FireEditMemento();
			}

			/// <summary>
			/// See ISnapshotMemento.RemoveAllMementosWhichMatchThisMementosIdentity.
			/// </summary>
			public void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch)
			{
				// Nothing to do.
			}

			/// <summary>
			/// See ISnapshotMemento.MementoGoing.
			/// </summary>
			public void MementoGoing()
			{
				// Only clears the storage's current memento if it is this one, so removing a stale
				// memento cannot unhook a newer one.
				if ((m_genericStorage != null) && (m_genericStorage.m_currentMemento == this))
				{
					m_genericStorage.m_currentMemento = null;

					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
						m_genericStorage.DebugMe("Memento Going...");
				}
			}

			/// <summary>
			/// See ISnapshotMemento.PurgeDuplicates.
			/// </summary>
			public int PurgeDuplicates()
			{
				return 0;
			}

			/// <summary>
			/// See ISnapshotMemento.PurgeDefaultValue.
			/// </summary>
			public int PurgeDefaultValues()
			{
				return 0;
			}

			/// <summary>
			/// See ISnapshotMemento.PurgeInvalidMementos.
			/// </summary>
			public int PurgeInvalidMementos()
			{
				return 0;
			}

			/// <summary>
			/// See ISnapshotMemento.IsInvalid.
			/// </summary>
			public bool IsInvalid()
			{
				return Value == null;
			}

			/// <summary>
			/// See ISnapshotMemento.IsDefaultValue.
			/// </summary>
			public bool IsDefaultValue()
			{
				if (m_genericStorage == null)
					return false;

				// A disconnected memento has no InitValue to compare against, so it is never
				// reported as default.
				return m_genericStorage.GenericFunction.InitValue.Equals(m_value);
			}

			/// <summary>
			/// See ISnapshotMemento.Subtract.
			/// </summary>
			public void Subtract(ISnapshotMemento subtractMemento, string diagPremable = null)
			{
			}

			/// <summary>
			/// See ISnapshotMemento.ForEveryMemento.
			/// </summary>
			public void ForEveryMemento(Action<ISnapshotMemento> callback)
			{
				// Memento does not have any sub snapshots
			}

			/// <summary>
			/// See ISnapshotMemento.ClearEditMemento.
			/// </summary>
			public void ClearEditMemento()
			{
				if (m_genericStorage != null)
					m_genericStorage.m_editMemento = null;
			}

			/// <summary>
			/// See ISnapshotMemento.MergeChanges.
			/// </summary>
			public void MergeChanges(ISnapshot mergeSnapshot, ISnapshotFilter filter, StoreMode storeMode)
			{
				if (m_genericStorage != null)
					((ISnapshottable)m_genericStorage).StoreInSnapshot(mergeSnapshot, storeMode, filter);
			}

			/// <summary>
			/// See ISnapshotMemento.RollModify.
			/// </summary>
			public void RollModify(ISnapshotMemento rollMem, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode)
			{
				// NotAutomatable mementos are only changed when no filter is given; otherwise the
				// recall filter decides, using filterArgs in place of the memento's own regular
				// and regularity when present.
				if (m_autoSection != AutoSection.NotAutomatable || snapFilt == null)
					if (snapFilt == null || (filterArgs != null ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, m_autoSection) : snapFilt.Recall(m_regular, m_regularity, m_autoSection)))
						m_value = (ValueEventArgs)((AssignerArgs)((SnapshotGenericStorageMemento)rollMem).m_value).Clone();
			}

			/// <summary>
			/// See ISnapshotMemento.RollAdd.
			/// </summary>
			public ISnapshotMemento RollAdd(ISnapshot snapshot, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode)
			{
				// Same filter rule as RollModify; the added entry is a clone so the two snapshots
				// do not share a memento.
				if (m_autoSection != AutoSection.NotAutomatable || snapFilt == null)
				{
					if (snapFilt == null || (filterArgs != null ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, m_autoSection) : snapFilt.Recall(m_regular, m_regularity, m_autoSection)))
					{
						ISnapshotMemento myClone = (ISnapshotMemento)Clone();
						snapshot.Add(myClone);
						return myClone;
					}
				}

				return null;
			}

			/// <summary>
			/// See ISnapshotMemento.RollRemove.
			/// </summary>
			public bool RollRemove(ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs)
			{
				// Returns true to allow removal when no filter is given; a NotAutomatable memento
				// under a filter is never removed.
				if (m_autoSection != AutoSection.NotAutomatable || snapFilt == null)
					if (snapFilt != null)
						return filterArgs != null ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, m_autoSection) : snapFilt.Recall(m_regular, m_regularity, m_autoSection);
					else
						return true;

				return false;
			}
			#endregion ISnapshotMemento member functions
			
			#region Diagnostic

			private string Describe()
			{
				// Marker: "!" disconnected, "*" this is the storage's current memento, "+"
				// connected but not current.
				string marker = (m_genericStorage == null) ? "!" : ((m_genericStorage.m_currentMemento == this) ? "*" : "+");

				// Shows the connected function's regular when it differs from the stored one, as
				// after ReconnectToThis with another regular.
				if ((m_genericStorage != null) && (m_genericStorage.GenericFunction.GenericAssignerFunction.Regular != Regular))
					marker += "{@" + m_genericStorage.GenericFunction.GenericAssignerFunction.Regular + "}";

				StringBuilder sb = new StringBuilder();

				sb.Append("[\"").Append(m_name).Append("\" ").Append(m_regularity).Append(" ").Append(m_regular).Append(" (").Append(m_index).Append(") ");
				sb.Append(m_autoSection).Append(" ").Append(marker).Append("] ");

				if (m_value == null)
					sb.Append("NO VALUE!! VALUE IS NULL! (This is bad).");
				else
					sb.Append(m_value.ToString().Replace("\n", String.Empty).Replace("\r", String.Empty));

				return sb.ToString();
			}

			public void Show(string preamble)
			{
				Console.WriteLine("{0}{1}", preamble, Describe());
			}

			public override string ToString()
			{
				return base.ToString() + Describe();
			}

			#endregion Diagnostic

			#region Backwards Compatability

			#region ProtoBuf Callbacks

			/// <summary>
			/// Runs before members are read, so data lacking member 6 keeps NotAutomatable instead
			/// of the enum's zero value.
			/// </summary>
			[OnDeserializing]
			private void SetDefault(StreamingContext _)
			{
				// We were unable to just create a virtual property to do this, due to the reason we are
				// using protobuf to serialize this. Protobuf cannot serialize virtual properties.
				m_autoSection = AutoSection.NotAutomatable;
			}

			#endregion ProtoBuf Callbacks

			#endregion Backwards Compatability
		}

		#endregion SnapshotGenericStorageMemento
	}
}
