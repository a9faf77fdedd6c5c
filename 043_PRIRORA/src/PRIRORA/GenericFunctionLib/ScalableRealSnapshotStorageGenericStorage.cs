/*
 * Provides the storage classes a generic function can use: one that ignores stored values,
 * snapshot storage for real-valued functions, and showfile storage. The snapshot classes record
 * edits as an offset from the stored snapshot value through ScaleValue. For a crossfade they clamp
 * the current and stored values to the function's scaled range and keep them as glide data, then
 * play out intermediate values as the percentage advances. The showfile class registers itself
 * once with its project item, as clear-only, legacy-load-only or normal. It passes stored values
 * on as unsaved data and applies loaded values through SetValue.
 */
#define BOOLCCG

#region Using Directives

using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.GenericFunctionLib
{
    #region GenericStorage Subclasses

    /// <summary>
    /// Ignores every value it is given, for functions whose values are not kept anywhere.
    /// </summary>
    public class NoGenericStorage : GenericStorage
    {
        public NoGenericStorage(GenericFunction genericFunction)
        {
        }

        #region GenericStorage - Store

        /// <summary>
        /// Empty on purpose: a value change on a function with this storage leaves nothing to save.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
        }

        #endregion  // GenericStorage - Store

    }   // class NoGenericStorage

    // Storage for real functions. Interpolates linearly between snapshot values,
    // starting from an optional new start value
    public class OffsetRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage
    {

        #region Constructor

        public OffsetRealSnapshotStorageGenericStorage(
            RealGenericFunction genericFunction,
            AutoSection autoSection, 
            bool? dynamicallyAutomateValue = null)
            : base(genericFunction, autoSection, dynamicallyAutomateValue)
        {
        }

        #endregion  // Constructor

        #region Public Methods

        public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1, double? newStartValue = null)
        {
            // Example: start 2, end 5, fraction 0.5 gives 2 + 3 × 0.5 = 3.5. With newStartValue 10
            // it gives 10 + 1.5 = 11.5, so only the difference is carried over to the new start.
            return (newStartValue ?? originalStartValue) + ((originalEndValue - originalStartValue) * scaleFraction);
        }

        #endregion  // Public Methods
    }

    /// <summary>
    /// Snapshot storage for RealGenericFunction values. Subclasses decide through ScaleValue how a
    /// change between two values is carried onto a new start value.
    /// </summary>
    public abstract class ScalableRealSnapshotStorageGenericStorage : SnapshotStorageGenericStorage, IScalesRealFunctionValues
    {

        #region Constructor

        protected ScalableRealSnapshotStorageGenericStorage(
            RealGenericFunction genericFunction,
            AutoSection autoSection,
            bool? dynamicallyAutomateValue = null) : base(genericFunction, autoSection, dynamicallyAutomateValue)
        {
        }

        #endregion  // Constructor

        public abstract double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1, double? newStartValue = null);

        /// <summary>
        /// Turns the live value into an edit memento that holds a change measured against the
        /// snapshot value. The memento is added to the snapshot the first time and updated in place
        /// after that.
        /// </summary>
        protected override void RelativeUpdate(ISnapshot snapShot)
        {
            var currentgv = GetUngroupedValueToUse();
            var initValue = (this.GenericFunction.InitValue as RealValueEventArgs).RealValue;
            // If there is no current memento, the function's init value acts as the snapshot
            // value.
            var snapValue = m_currentMemento == null ? initValue : (m_currentMemento.Value as RealValueEventArgs).RealValue;
            var currentValue = (currentgv as RealValueEventArgs).RealValue;
            if (m_editMemento == null)
            {
                // The first edit starts from the init value. With the offset subclass, init 0,
                // snap 4 and current 6 give an edit value of 0 + (6 − 4) = 2.
                var scaledValue = ScaleValue(snapValue, currentValue, 1, initValue);
                snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, new RealValueEventArgs(scaledValue)));
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) DebugMe(string.Format("ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Adding: Current is [{0}] Snap is [{1}] Modify is [{2}]", currentgv, snapValue, m_editMemento.Value));
            }
            else
            {
                // Later edits use the existing edit value as the start. With the offset subclass,
                // edit 2, snap 4 and current 7 give 2 + 3 = 5.
                var scaledValue = ScaleValue(snapValue, currentValue, 1, ((RealValueEventArgs)m_editMemento.Value).RealValue);
                m_editMemento.Value = new RealValueEventArgs(scaledValue);
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) DebugMe(string.Format("ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Current is [{0}] Snap is [{1}] Modify is [{2}]", currentgv, snapValue, m_editMemento.Value));
            }
        }

        #region IStorageCrossFadable Implementation

        /// <summary>
        /// Called as the crossfade progresses. The percentage is read as a fraction, where 1 or
        /// more means the fade is complete.
        /// </summary>
        public override void FirePercentage(double percentage)
        {
            var localPercentage = percentage;

            if (m_somethingToFire)
            {
                // The field is read once, so the check and the uses below all see the same object
                // even though the field is cleared when the fade ends.
                var glideData = m_glideData;
                if (glideData != null)
                {
                    // At the end, the unclamped stored value is played out and the glide data is
                    // dropped, so later calls play nothing until AddToCrossfadeCollection sets it
                    // again.
                    if (localPercentage >= 1)
                    {
                        PlayoutValue(new RealValueEventArgs(glideData.GlideEndValue), FunctionNewValueOrigin.SnapshotRecall);
                        m_glideData = null;
                    }
                    else
                    {
                        // With the offset subclass this is a straight line between the clamped
                        // values. For example, 0 to 10 at 0.25 plays 2.5.
                        PlayoutValue(new RealValueEventArgs(ScaleValue(glideData.GlideInitialScaledValue, glideData.GlideFinalScaledValue, localPercentage)), FunctionNewValueOrigin.SnapshotRecall);
                    }
                }
            }
        }

        protected override void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            var genericFunction = this.GenericFunction as RealGenericFunction;
            double curVal = ((RealValueEventArgs)GetUngroupedValueToUse()).RealValue;
            // The target is the current memento's value, or the init value if there is no memento.
            double saveVal = m_currentMemento != null ? ((RealValueEventArgs)m_currentMemento.Value).RealValue : ((RealValueEventArgs)this.GenericFunction.InitValue).RealValue;

            double glideInitialScaledValue;
            double glideFinalScaledValue;
            // Clamping keeps the intermediate steps inside the function's scaled range. The end
            // value set in GlideData stays unclamped, so the fade still finishes exactly on the
            // stored value.
            GetGlideInitialAndFinalValues(curVal, saveVal, out glideInitialScaledValue, out glideFinalScaledValue);

            // Replaces any glide left from an earlier fade, which FirePercentage then follows.
            m_glideData = new GlideData() { GlideInitialScaledValue = glideInitialScaledValue, GlideFinalScaledValue = glideFinalScaledValue, GlideEndValue = saveVal };
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) DebugMe(string.Format("ScalableRealSnapshotStorageGenericStorage: CurValue {0} MinScaled {1} MaxScaled {2} GlideStart {3} GlideEnd {4} GlideInitial {5} GlideFinal {6}",
                ((RealValueEventArgs)GetUngroupedValueToUse()).RealValue, genericFunction.MinScaledValue, genericFunction.MaxScaledValue, curVal, saveVal, glideInitialScaledValue, glideFinalScaledValue));
            // Filter arguments, when given, replace the function's own regularity and regular for
            // this entry in the crossfade collection.
            if (filterArgs == null)
                crossfadeCollection.Add(this.GenericFunction.GenericAssignerFunction.Regularity, this.GenericFunction.GenericAssignerFunction.Regular, m_autoSection, this, TransitionStyle.PercentageFade);
            else
                crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, m_autoSection, this, TransitionStyle.PercentageFade);
        }

        /// <summary>
        /// Clamps each value on its own to the range MinScaledValue to MaxScaledValue. With a range
        /// of 0 to 100, a start of −5 becomes 0 and an end of 120 becomes 100. Requires
        /// GenericFunction to be a RealGenericFunction.
        /// </summary>
        public void GetGlideInitialAndFinalValues(double startValue, double endValue, out double glideInitialValue, out double glideFinalValue)
        {
            var genericFunction = this.GenericFunction as RealGenericFunction;

            glideInitialValue = startValue;
            glideFinalValue = endValue;

            // A value already inside the range is left unchanged.
            if (glideInitialValue < genericFunction.MinScaledValue)
            {
                glideInitialValue = genericFunction.MinScaledValue;
            }
            else if (glideInitialValue > genericFunction.MaxScaledValue)
            {
                glideInitialValue = genericFunction.MaxScaledValue;
            }
            if (glideFinalValue < genericFunction.MinScaledValue)
            {
                glideFinalValue = genericFunction.MinScaledValue;
            }
            else if (glideFinalValue > genericFunction.MaxScaledValue)
            {
                glideFinalValue = genericFunction.MaxScaledValue;
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Null when no glide is pending. It is set by AddToCrossfadeCollection and cleared when
        /// the fade completes.
        /// </summary>
        private GlideData m_glideData;

        /// <summary>
        /// Holds the clamped endpoints used for the intermediate steps and the exact final value
        /// for one crossfade.
        /// </summary>
        protected class GlideData
        {
            public double GlideInitialScaledValue { get; set; }
            public double GlideFinalScaledValue { get; set; }
            public double GlideEndValue { get; set; }
        }

        #endregion
    }

    /// <summary>
    /// GenericStorage for Showfile files.
    /// </summary>
    public class ShowfileStorageGenericStorage : StorageGenericStorage
    {
        #region Constructor

        /// <summary>
        /// Creates an instance of ShowfileStorageGenericStorage.
        /// </summary>
        /// <param name="genericFunction">The function that this instance is a
        /// storage for.</param>
        public ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType)
            : this(genericFunction, storageType, false, false)
        {
        }

        /// <summary>
        /// Creates an instance of ShowfileStorageGenericStorage with the clearOnly flag 
        /// explicitly set.
        /// </summary>
        /// <param name="genericFunction">The function that this instance is a
        /// storage for.</param>
        /// <param name="storageType">The GenericStorageProjectItemType.</param>
        /// <param name="clearOnly">Sets the GenericStorage as being a "clearOnly". Values for clearOnly functions
        /// are only loaded during a clear event and not saved at all.</param>
        protected ShowfileStorageGenericStorage(GenericFunction genericFunction, 
            GenericStorageProjectItemType storageType, bool clearOnly, bool legacyLoadOnly)
            : base(genericFunction)
        {
            // Each instance registers exactly once, in one of three ways. ClearOnly is checked
            // first, so it takes precedence if both flags are true.
            ClearOnly = clearOnly;
            m_legacyLoadOnly = legacyLoadOnly;
            m_showfileStorageItem = GenericStorageProjectItemDictionary.TheItemDictionary.FindItemByType(storageType);
            if (m_showfileStorageItem == null) throw new InvalidOperationException(string.Format(
                "NULL GenericStorageProjectItem for type \"{0}\"! This type needs to be registered during init.", storageType));

            // Registration happens here in the constructor, so every instance is known to its
            // project item as soon as it exists.
            if (ClearOnly) m_showfileStorageItem.RegisterClearOnlyShowfileStorageGenericStorage(this);
            else if (legacyLoadOnly) m_showfileStorageItem.RegisterLegacyLoadOnlyShowfileStorageGenericStorage(this);
            else m_showfileStorageItem.RegisterShowfileStorageGenericStorage(this);
        }

        #endregion

        #region Private Members

        private readonly GenericStorageProjectItem m_showfileStorageItem;
        private readonly bool m_legacyLoadOnly;

        #endregion

        #region Public Properties

        /// <summary>
        /// Controls whether the storage instance is a ClearOnly instance.
        /// </summary>
        /// <remarks>If true, values are only loaded and not stored at all.</remarks>
        public bool ClearOnly { get; private set; }

        public bool ShowfileClearing { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Respond to storage of an event.
        /// </summary>
        /// <remarks>Pass the data to the storage</remarks>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // do not store ClearOnly or LegacyLoadOnly data in showfile
            if (m_legacyLoadOnly)
                throw new InvalidOperationException("Calling StoreEvent on a legacy load only item is not allowed.");
            // Clear-only storage drops stored values without saving them.
            if (!ClearOnly)
                m_showfileStorageItem.SetUnsavedData(this.GenericFunction, ungroupedVal);
        }

        /// <summary>
        /// Apply a newly loaded value from the showfile.
        /// </summary>
        /// <param name="loadedValue">The value loaded from the showfile.</param>
        public void ApplyLoadedShowfileValue(ValueEventArgs loadedValue, bool clearing = false)
        {
            // Equal values skip SetValue entirely, so no events are raised and both flags stay
            // false.
            if (!this.GenericFunction.CurrentUngroupedValue.Equals(loadedValue))
            {
                Loading = true;
                // ShowfileClearing and Loading are only true while SetValue runs, so handlers
                // reached from it can tell a load or clear apart.
                ShowfileClearing = clearing;
                this.GenericFunction.SetValue(loadedValue, false, FunctionNewValueOrigin.Unknown);
                ShowfileClearing = false;
                Loading = false;
            }
        }

        #endregion
    }
}
#endregion
