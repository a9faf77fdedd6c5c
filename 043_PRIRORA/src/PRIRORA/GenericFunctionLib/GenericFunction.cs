using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static System.Diagnostics.TraceEventType;
using static PRIRORA.GenericFunctionLib.GenericFunction.LinkingInhibits;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Holds a function's three current values and routes every change through its assigner,
    /// storage and grouping, which SetFunctions must supply before any value is set.
    /// </summary>
    public abstract class GenericFunction
    {
        static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(GenericFunction));
        GenericAssignerFunction genericAssignerFunction;
        GenericStorage genericStorage;
        GenericGrouping genericGrouping;
        ValueEventArgs currentUngroupedValue;
        ValueEventArgs currentDisplayValue;
        ValueEventArgs currentValue;

        readonly ValueEventArgs initValue;                         // InitValue
        readonly bool excludeFromLinking;                         // Generic function not used for linking
        LinkingInhibits linkingBehaviour;                   // Generic function linking behaviour control

        /// <summary>
        ///     Generic function access to assigner function
        /// </summary>
        public GenericAssignerFunction GenericAssignerFunction
        {
            get => genericAssignerFunction;
            private set => genericAssignerFunction = value;
        }

        /// <summary>
        ///     Generic function access to generic storage
        /// </summary>
        public GenericStorage GenericStorage
        {
            get => genericStorage;
            private set => genericStorage = value;
        }

        /// <summary>
        ///     Generic function access to generic grouping
        /// </summary>
        public GenericGrouping GenericGrouping
        {
            get => genericGrouping;
            private set => genericGrouping = value;
        }

        /// <summary>
        ///     The ungrouped value of the linear function
        ///     (note that this can be set independently to the other current values)
        /// </summary>
        internal ValueEventArgs CurrentUngroupedValue
        {
            get => currentUngroupedValue;
            private set => currentUngroupedValue = value;
        }

        /// <summary>
        ///     The ungrouped, un-locked-out display value
        ///     (note that this can be set independently to the other current values)
        /// </summary>
        internal ValueEventArgs CurrentDisplayValue
        {
            get => currentDisplayValue;
            private set => currentDisplayValue = value;
        }

        /// <summary>
        ///     The grouped display value
        ///     will be the same as the display value unless the function has undisplayed VCA grouping
        /// </summary>
        protected internal ValueEventArgs CurrentValue
        {
            get => currentValue;
            private set => currentValue = value;
        }

        /// <summary>
        ///     true indicates that the assigner for this function has been touched (includes being detouched)
        /// </summary>
        public bool AssignedControlTouched => GenericAssignerFunction.Touched;

        /// <summary>
        ///     Returns the initial-function-value for ungrouped.
        /// </summary>
        /// <returns>The initial value of the parameter</returns>
        public ValueEventArgs InitValue => initValue;

        /// <summary>
        ///     Identifier used to indicate that a generic function is not used in linking.
        /// </summary>
        public bool ExcludeFromLinking => excludeFromLinking;

        /// <summary>
        ///     Generic function linking behaviour control.
        ///  Controls whether a GenericFunction will be inhibited from triggering link moves
        ///  receiving link moves
        ///  Both or none of these inhibits is commonly used,
        ///  for example in the case of a trigger function which is being used for a local function,
        ///  separate from links.
        /// </summary>
        public LinkingInhibits LinkingBehaviour
        {
            get => linkingBehaviour;
            set => linkingBehaviour = value;
        }

        #region Constructors

        /// <summary>
        ///     Protected constructor for an Generic function.
        ///
        ///     This constructor is to be used by the derived class with
        ///     all parameters of GenericFunction passed by value.
        /// </summary>
        /// <param name="initValue">Initial Value for the Generic function.</param>
        /// <param name="excludeFromLinking"> Default value is false.
        ///     True indicates that the generic function is not to be used for linking. </param>
        protected GenericFunction(ValueEventArgs initValue, bool excludeFromLinking = false)
        {
            this.excludeFromLinking = excludeFromLinking;
            LinkingBehaviour = NoInhibits;
            this.initValue = initValue;

            // All three values start equal to initValue, so Reset and
            // UngroupedValueEqualsInitValue see an untouched function as initial.
            CurrentDisplayValue = initValue;
            CurrentValue = CurrentDisplayValue;
            CurrentUngroupedValue = CurrentDisplayValue;
        }
        #endregion

        /// <summary>
        ///     Must be called by the derived class in its constructor after base
        ///     subclass is complete
        /// </summary>
        /// <param name="genericAssignerFunction"></param>
        /// <param name="genericStorage"></param>
        /// <param name="genericGrouping"></param>
        protected void SetFunctions(GenericAssignerFunction genericAssignerFunction,
                                                GenericStorage genericStorage,
                                                GenericGrouping genericGrouping)
        {
            // Assigner, storage and grouping must all be set before Update, which reads the
            // current values through the assigner.
            GenericAssignerFunction = genericAssignerFunction;
            GenericStorage = genericStorage;
            GenericGrouping = genericGrouping;

            GenericStats.CollateStats(this);
            GenericAssignerFunction.Update(CurrentDisplayValue, CurrentUngroupedValue, CurrentValue);
        }



        #region Actions on generic functions

        /// <param name="linkedRawInputVal"></param>
        /// <returns>
        ///     true if automation edit mode or else if desiredVal is not to be ignored
        /// </returns>
        public bool AssignerInput(ValueEventArgs linkedRawInputVal)
        {
            // Also set true for a plain user move that was not ignored, so the result means "input
            // acted on", not only automation.
            bool beingAutomated = false;

            // Automation replay or write only switches the automated entity's mode and sets no
            // value; with no entity the input is dropped and false is returned.
            if (linkedRawInputVal is AutomationReplayValueEventArgs)
            {
                var automatedEntity = GetAutomatedEntity();
                if (automatedEntity != null)
                {
                    automatedEntity.EnterReplay();
                    beingAutomated = true;
                }
            }
            else if (linkedRawInputVal is AutomationWriteValueEventArgs)
            {
                var automatedEntity = GetAutomatedEntity();
                if (automatedEntity != null)
                {
                    automatedEntity.EnterWrite();
                    beingAutomated = true;
                }
            }
            else if (DoUserAction(linkedRawInputVal, out ValueEventArgs desiredVal))
            {
                SetValue(desiredVal);
                beingAutomated = true;
            }

            return beingAutomated;
        }

        public virtual void SetValue(ValueEventArgs desiredDisplayVal,
                                        bool dontIgnoreOnRecallThread = false,
                                        FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            // While a snapshot is prepared to fire on this thread, ordinary moves are dropped
            // unless the caller opts in, so recall values are not overwritten midway.
            if (!dontIgnoreOnRecallThread && GenericStorage is SnapshotStorageGenericStorage g && g.IsPreparedForFireOnThisThread)
                return;

            // Grouping may redirect the move, for example to a master (setSelf false) or to slaves
            // as well (setSelf true).
            GenericFunction[] additionalGenericFunctions = GenericGrouping.AdditionalFunctionsForSetValue(out bool setSelf);

            if (additionalGenericFunctions?.Length > 0)
            {
                // Each extra function runs its own grouping; cycles between masters and slaves are
                // bounded only by those groupings returning setSelf or null.
                foreach (GenericFunction additionalGenericFunction in additionalGenericFunctions)
                    additionalGenericFunction.SetValue(desiredDisplayVal, dontIgnoreOnRecallThread, valueOrigin);
            }

            if (setSelf)
            {
                // A null ungrouped value means the master lockout blocked the move, so nothing is
                // stored or applied.
                var ungroupedVal = GenericGrouping.FindUngroupedVal(desiredDisplayVal, true);

                if (ungroupedVal != null)
                    SetUngroupedValue(ungroupedVal, true, valueOrigin);
                else
                    traceSource.TraceEvent(Information, 0, "{0}: Ignoring move due to lockout", this);
            }
        }

        internal void SetUngroupedValue(ValueEventArgs value,
                                        bool storeEvent = false,
                                        FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            // Order matters: restrict first, then let grouping see the restricted value, then
            // store, then notify the derived class.
            CurrentUngroupedValue = RestrictValue(value);
            GenericGrouping.ProcessGrouping(CurrentUngroupedValue);

            if (storeEvent)
                GenericStorage.StoreEvent(CurrentUngroupedValue, valueOrigin);

            NewValueApplied();
        }

        internal void StoreUngroupedValue(ValueEventArgs value)
        {
            // Same recall-thread guard as SetValue, but this path only stores and does not run
            // grouping or NewValueApplied.
            if (GenericStorage is SnapshotStorageGenericStorage g && g.IsPreparedForFireOnThisThread)
                return;

            CurrentUngroupedValue = RestrictValue(value);
            GenericStorage.StoreEvent(CurrentUngroupedValue, FunctionNewValueOrigin.Unknown);
        }
        public bool DoUserAction(ValueEventArgs linkedRawInputVal, out ValueEventArgs desiredVal)
        {
            desiredVal = GenericAssignerFunction.AssignerAction(CurrentDisplayValue,
                                                                CurrentUngroupedValue,
                                                                linkedRawInputVal,
                                                                out bool ignoreAction);
            // The assigner reports whether the input should be ignored; this returns the opposite
            // so true means act on desiredVal.
            return !ignoreAction;
        }

        internal virtual void ApplyDisplayValue(ValueEventArgs value)
        {
            // The value is restricted into the library range, then limited for output, before the
            // VCA grouping is applied to it.
            CurrentDisplayValue = LimitOutputValue(RestrictValue(value));
            // CurrentValue differs from CurrentDisplayValue only when grouping adds undisplayed
            // VCA gain.
            CurrentValue = GenericGrouping.ApplyUndisplayedVcaGrouping(CurrentDisplayValue);
            RefreshHardware();
            GenericAssignerFunction.Update(CurrentDisplayValue, CurrentUngroupedValue, CurrentValue);
        }

        /// <summary>
        ///  Return (in ungrouped ValueEventArgs form) true if the function is set to it's ungrouped
        ///  initialisation level, this is used to optimise local record/reset of full snapshot
        /// </summary>
        /// <returns></returns>
        public bool UngroupedValueEqualsInitValue() => CurrentUngroupedValue.Equals(initValue);

        /// <summary>
        ///     Reset properties to their initial values.
        /// </summary>
        public void Reset()
        {
            // A reference test, not Equals, so an equal but distinct value object still triggers a
            // store of initValue.
            if ((object)CurrentUngroupedValue != initValue)
                SetUngroupedValue(initValue, true);
        }

        /// <summary>
        /// Refresh hardware hard. Coerce external device to sync with library (for example, when local control over-writes received values in master slave grouping)
        /// </summary>
        public void RefreshHardware() => UpdateHardware();

        /// <summary>
        /// Refresh outputs normally. Synchronizes hardware, display, phase monitor, generic storage & output. Does not coerce LibMod into matching received controller position
        /// </summary>
        public void RefreshOutputs() => SetUngroupedValue(CurrentUngroupedValue);

        public void RefreshAssignerFunction()
        {
            GenericAssignerFunction.Update(CurrentDisplayValue, CurrentUngroupedValue, CurrentValue);
        }

        public void CopyUngroupedValueFromFunction(GenericFunction sourceGenericFunction)
        {
            SetUngroupedValue(sourceGenericFunction.CurrentUngroupedValue, true);
        }

        #endregion


        /// <summary>
        /// Limit the value before accepting it into the library. For example limit a
        /// pan to the range -1 to 1 even though the assigner may have a output range of
        /// -2 to 2
        /// </summary>
        /// <param name="requestedVal"></param>
        /// <returns></returns>
        protected virtual ValueEventArgs RestrictValue(ValueEventArgs requestedVal) => requestedVal;

        /// <summary>
        /// Limit an output value before sending it to the assigner. For example, limit
        /// a multiplier for balance. The assigner may have a larger output range than we
        /// want for this function
        /// </summary>
        /// <param name="requestedVal"></param>
        /// <returns></returns>
        public virtual ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal) => requestedVal;

        #region Abstract methods to be implemented by derived concrete Functions

        /// <summary>
        ///     Derived class brings the hardware in line with the current value
        /// </summary>
        protected abstract void UpdateHardware();

        /// <summary>
        /// Derived class implement this function to cause any changes
        /// made to the background function to be applied to the user.
        /// These changes may have been made as a result of othr functions
        /// being triggered from thw workstation, or as a result
        /// of function being triggered from a controller
        /// </summary>
        protected virtual void NewValueApplied(){}

        #endregion

        #region General service functions

        internal IAutomatedEntity GetAutomatedEntity()
        {
            IAutomatedEntity automatedEntity = null;

            // Only snapshot storage can supply an automated entity, and only when dynamic
            // automation is enabled; otherwise null.
            if (Options.Options.SupportsDynamicAutomation)
            {
                // check this on this thread as snapshot storage can be fast tracked and so throw for events in a different thread
                if (GenericStorage is SnapshotStorageGenericStorage snapshotStorageGenericStorage)
                    automatedEntity = snapshotStorageGenericStorage.GetAutomatedEntity();
            }
            return automatedEntity;
        }

        public override string ToString()
        {
            var report = new StringBuilder(base.ToString(), 128);

            // The discard keeps both Append chains as one expression; the check lets ToString work
            // before SetFunctions has run.
            _ = GenericAssignerFunction != null
                    ? report.Append(" ID: ").Append(GenericAssignerFunction.Id)
                    : report.Append(" GenericAssignerFunction not yet set");

            return report.ToString();
        }

        /// <summary>
        ///     Generic Function linking behaviour control.
        ///     Controls whether a GenericFunction will be inhibited from triggering link moves and/or
        ///         receiving link moves when configuring as part of a link between RTS units.
        ///     Both or none of these inhibits is commonly used, for example in the case of a
        ///         trigger function which is being used for a local function, separate from links.
        /// </summary>
        public enum LinkingInhibits : byte
        {
            /// <summary>
            /// Flags: InhibitAll combines trigger and respond, so tests should check bits rather
            /// than equality.
            /// </summary>
            NoInhibits = 0,
            InhibitTrigger = 1,
            InhibitRespond = 2,
            InhibitAll = InhibitTrigger | InhibitRespond
        }


        #endregion

        // ReSharper disable once InconsistentNaming
        public static class GenericStats
        {
            static GenericStats()
            {
                // The static constructor registers the console command once, on first use of
                // GenericStats.
                Singleton<Interp>.Instance.AddCmd(new Cmd("GSstats",
                                                          "Generic storage stats [show just knobs t/f]",
                                                          ShowStats));
            }

            /// <summary>
            ///     Record access time stats for subsequent display
            /// </summary>
            /// <param name="genericFunction"></param>
            public static void CollateStats(GenericFunction genericFunction)
            {
            }

            public static void ShowStats()
            {
                System.Console.WriteLine("Generic function stats are only available in debug builds.");
            }
        }
    }

    /// <summary>
    ///     Extension methods to IEnumerable[GenericFunction]
    /// </summary>
    public static class GenericFunctionHelpers
    {
        /// <summary>
        ///     Harvest select assigner functions from a GenericFunction collection
        /// </summary>
        /// <param name="genericFunctions"></param>
        /// <returns></returns>
        public static IEnumerable<GenericAssignerFunction> GenericAssignerFunctions(this IEnumerable<GenericFunction> genericFunctions)
        {
            return genericFunctions.Select(genericFunction => genericFunction.GenericAssignerFunction);
        }
    }

    #region Building blocks to enable linking

    /// <summary>
    ///     Base class for grouping.
    ///
    ///     Some parameters may have a dependent relationship e.g. "input choice" which controls the parameter
    ///     "mute" for one or more inputs.
    ///
    ///     This class and sub-classes provide a mechanism for relating the values of the "dependent parameter"
    ///     with that of the "master parameter" with the respective functions being implemented
    ///     in sub-classes of this base "Grouping" class.
    ///
    ///     Provides "Grouping" within GenericFunction, combining the strands of slave/master relationship - both from a
    ///     display and a configuration perspective, and control of VCA grouping within workstation
    /// </summary>
    public abstract class GenericGrouping
    {
        /// <summary>
        /// Subclasses map between a desired display value and the stored ungrouped value, applying
        /// master/slave rules and lockout.
        /// </summary>
        readonly GenericFunction genericFunction;
        public abstract ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true);
        public abstract void ProcessGrouping(ValueEventArgs ungroupedVal);
        public abstract ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal);

        protected GenericGrouping(GenericFunction genericFunction) { this.genericFunction = genericFunction; }

        /// <summary>
        ///     Generic function access to parent
        /// </summary>
        public GenericFunction GenericFunction => genericFunction;

        /// <summary>
        /// Return an array of generic functions (probably master functions) which will be set because grouping is in use.
        /// SetSelf returns true if the generic function owning the grouping is also to be set. The base class returns
        /// true (default == no sub-class calls for additional functions)
        /// </summary>
        /// <param name="setSelf"></param>
        /// <returns></returns>
        public virtual GenericFunction[] AdditionalFunctionsForSetValue(out bool setSelf)
        {
            // Default grouping sets only the owning function and adds none.
            setSelf = true;
            return null;
        }
    }

    public class BoolRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public BoolRelativeMasterSlaveGenericGrouping(BoolGenericFunction boolGenericFunction) :
            base(boolGenericFunction, true, false)
        {
        }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
                                                            ValueEventArgs masterDisplayValWhenGrouped,
                                                            ValueEventArgs desiredDisplayVal,
                                                            bool respectLockout)
        {
            // Slave takes the requested value directly; the master's effect is only applied on
            // display through GetDisplayValue.
            return desiredDisplayVal;   // For y=x, return of 0 sets slave to min, return of 1 sets to max, times when master grouping set, so relative grouping
        }

        /// <summary>
        ///     Normalized between 1 and 0 the slave will be the highest of the two
        /// </summary>
        /// <param name="masterDisplayVal"></param>
        /// <param name="masterDisplayValWhenGrouped"></param>
        /// <param name="preGroupingVal"></param>
        /// <returns></returns>
        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
                                                            ValueEventArgs masterDisplayValWhenGrouped,
                                                            ValueEventArgs preGroupingVal)
        {
            // Displayed slave is the OR of its own value and the master: true if either is true.
            // Both values must be bool args or this throws.
            bool masterBool = (masterDisplayVal as BoolValueEventArgs).BoolValue;
            return BoolValueEventArgs.GetBoolValueEventArgs((preGroupingVal as BoolValueEventArgs).BoolValue | masterBool);
        }
    }

    public class FactorRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
    {
        public FactorRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction,
                                                    MasterLevelGroupLockout masterLevelGroupLockout = null) :
            base(realGenericFunction, masterLevelGroupLockout)
        { }

        protected override double ApplyRelativeGrouping(double ungroupedSlave,
                                                        double currentMaster,
                                                        double masterWhenGrouped)
        {
            // Slave scales by the master's change since grouping; for example master 0.5 when
            // grouped, now 1.0, makes factor 2 and slave 0.3 becomes 0.6. A master at grouping of
            // 0 leaves the slave unscaled.
            if (masterWhenGrouped == 0d)
                return ungroupedSlave;
            double factor = currentMaster / masterWhenGrouped;
            return ungroupedSlave * factor;
        }

        protected override double RemoveRelativeGrouping(double groupedSlave,
                                                            double currentMaster,
                                                            double masterWhenGrouped)
        {
            // Inverse of ApplyRelativeGrouping with the same factor: 0.6 with factor 2 gives back
            // 0.3. A master of 0, now or at grouping, leaves the slave unscaled.
            if (masterWhenGrouped == 0d || currentMaster == 0d)
                return groupedSlave;
            double factor = currentMaster / masterWhenGrouped;
            return groupedSlave / factor;
        }
    }

    /// <summary>
    /// A grouping attribute to be applied to something (a class for example) so that if you encounter it
    /// you know what grouping it is it supposed to have. Upto the calling code to determine what this means.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public sealed class GroupingAttribute : System.Attribute
    {
        public GroupingAttribute(string grouping) { Grouping = grouping; }
        public string Grouping { get; }

        public static string Check(object itemToCheckForAttribution, string defaultGrouping)
        {
            var customAttributes = itemToCheckForAttribution.GetType().GetCustomAttributes(typeof(GroupingAttribute), true);
            // Zero matches or more than one, which inheritance can produce, fall back to the
            // default.
            if (customAttributes.Length != 1)
                return defaultGrouping;
            return ((GroupingAttribute)(customAttributes[0])).Grouping;
        }
    }

    public class LinkToMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public LinkToMasterSlaveGenericGrouping(GenericFunction genericFunction) :
            base(genericFunction, false, true)
        { }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
                                                            ValueEventArgs masterDisplayValWhenGrouped,
                                                            ValueEventArgs desiredDisplayVal,
                                                            bool respectLockout)
        {
            return desiredDisplayVal;
        }

        /// <summary>
        ///     Moving the slave changes the master and not the actual ungrouped VCA...
        ///
        ///     You probably never want this grouping control to be set directly, only under control of the master to link
        ///     the videoLevel functions.
        ///     Moving this is like the tracking knobs for 610 where the trackers will display a physical
        ///     position which is not where the actual value is.
        /// </summary>
        /// <param name="masterDisplayVal"></param>
        /// <param name="masterDisplayValWhenGrouped"></param>
        /// <param name="preGroupingVal"></param>
        /// <returns></returns>
        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
                                                            ValueEventArgs masterDisplayValWhenGrouped,
                                                            ValueEventArgs preGroupingVal)
        {
            // While linked the slave simply mirrors the master's display; when suspended it shows
            // its own value.
            if (!SuspendAsSlave) return masterDisplayVal;
            return preGroupingVal;
        }

        /// <summary>
        /// Link to grouping uses the grouping to link the physical controls of its master and slave function. Masters will almost always have group lockout.
        /// The slave has the master set additional function for set value, using getMasterFunction to get the master.
        /// </summary>
        /// <param name="setSelf"></param>
        /// <returns></returns>
        public override GenericFunction[] AdditionalFunctionsForSetValue(out bool setSelf)
        {
            GenericFunction[] additionalGenericFunctions;
            var masterFunctions = GetMasterFunctions();
            PriroraAssert.Assert(masterFunctions.Count <= 1, "LinkToMasterSlaveGenericGrouping.AdditionalFunctionsForSetValue: Link to groups don't support multiple masters...");

            // A linked slave forwards the move to its single master and does not set itself; the
            // master's grouping then drives it back.
            if (masterFunctions.Count > 0 && !SuspendAsSlave)
            {
                additionalGenericFunctions = masterFunctions.ToArray<GenericFunction>();
                setSelf = false;
            }
            else
            {
                additionalGenericFunctions = null;
                setSelf = true;
            }
            return additionalGenericFunctions;
        }
    }

    /// <summary>
    ///     For grouping functions that allow groups to be locked out by the lock out value of their master.
    ///
    ///     Example usage... engineers can be allowed to control mix FX kevs, but only down to a level that can be
    ///     configured in the options file.
    /// </summary>
    public class MasterLevelGroupLockout
    {
        /// <summary>
        /// Lockout applies only when active and the master display is strictly below the level; at
        /// 0 level with default settings nothing is blocked.
        /// </summary>
        bool filterLevelIsPastCutOff;
        double filterLevelShutdown;

        public MasterLevelGroupLockout()
        {
            filterLevelShutdown = 0d;
            filterLevelIsPastCutOff = false;
        }

        public void SetMasterLockoutActive(bool lockoutActive) { filterLevelIsPastCutOff = lockoutActive; }
        public void SetMasterLockoutLevel(double minMasterLevel) { filterLevelShutdown = minMasterLevel; }

        /// <summary>
        /// Equal to the level is not blocked; for example with level 0.2 active, 0.19 blocks and
        /// 0.2 does not.
        /// </summary>
        public bool MasterLevelBlocksSlaveMoves(double masterDisplayValue) => filterLevelIsPastCutOff && masterDisplayValue < filterLevelShutdown;
    }

    /// <summary>
    ///     Master sets slave (which then sets master back again).
    ///     "Network functions" like an XPT key assign
    /// </summary>
    public class MasterSetsSlavesMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public MasterSetsSlavesMasterSlaveGenericGrouping(GenericFunction genericFunction, bool allowMultipleMasters = true, bool linkUngroupedToMaster = false) :
            base(genericFunction, allowMultipleMasters, linkUngroupedToMaster)
        {}

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
                                                            ValueEventArgs masterDisplayValWhenGrouped,
                                                            ValueEventArgs desiredDisplayVal,
                                                            bool respectLockout)
        {
            return desiredDisplayVal;   // Don't want to encode lockout in the master function
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
                                                            ValueEventArgs masterDisplayValWhenGrouped,
                                                            ValueEventArgs preGroupingVal)
        {
            return preGroupingVal;
        }

        /// <summary>
        ///     Returns an array of the generic functions which should be set as part of updating this gneric function.
        ///     For these grouped functions, the slaves are set as well as *this* function.
        ///     The result is null if the function has no slaves.
        /// </summary>
        /// <param name="setSelf">always true for this style of grouping</param>
        public override GenericFunction[] AdditionalFunctionsForSetValue(out bool setSelf)
        {
            // Self is always set and every slave receives the same desired display value; null
            // when there are no slaves.
            setSelf = true;
            var slaveFunctions = GetSlaveFunctions();
            return slaveFunctions.Count > 0 ? slaveFunctions.ToArray<GenericFunction>() : null;
        }
    }
    #endregion
}
