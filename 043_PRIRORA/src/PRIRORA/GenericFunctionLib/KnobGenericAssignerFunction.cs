/*
 * Assigns real values to a knob-style function: it clamps incoming values to the function's
 * grouped range and works out a linked knob's value from how a linked input's display value moved.
 * Per-knob options are held in a KnobSettings object. Knobs that keep the defaults for inversion,
 * acceleration, infinite rotation and top-down travel share one cached instance for each
 * combination of travel multiplier, scale and link behaviour, guarded by a static lock.
 * ConvertToOutput pairs the display value with the new value. CollatePrepareData copies the
 * settings, the grouped range and the scaled limits into RealPrepareEventArgs before the base
 * collation runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Maths;

namespace PRIRORA.GenericFunctionLib{
public class KnobGenericAssignerFunction : GenericAssignerFunction {
	/// <summary>
	/// Auto is resolved in GetLinkedInputValue to Factor or Offset from the function's grouping
	/// type. Factor scales by the input's ratio of change, and Offset adds the input's difference.
	/// </summary>
	public enum LinkBehaviour { Auto, Factor, Offset }

	/// <summary>
	/// Every field here is readonly except the travel multiplier. The TravelMultiplier setter
	/// therefore only has to copy-on-write that one value when an instance is shared.
	/// </summary>
	private class KnobSettings {
		public KnobSettings(bool inverted = false, double accelerateBelow = Double.NaN, double accelerateAbove = Double.NaN, double travelMultiplier = 1, ScaleType scale = ScaleType.Linear, LinkBehaviour linkingBehaviour = LinkBehaviour.Auto, bool infiniteRotation = false, bool topDownVerticalTravel = false) {
			this.m_inverted = inverted;
			this.m_accelerateBelow = accelerateBelow;
			this.m_accelerateAbove = accelerateAbove;
			this.m_travelMultiplier = travelMultiplier;
			this.m_scale = scale;
			this.m_linkingBehaviour = linkingBehaviour;
			this.m_infiniteRotation = infiniteRotation;
			this.m_topDownVerticalTravel = topDownVerticalTravel;
		}

		private readonly bool            m_inverted;    // Create polarity inverse of the knob
		/// <summary>
		/// NaN means no acceleration threshold. A knob can use shared settings only while both
		/// thresholds are NaN.
		/// </summary>
		private readonly double          m_accelerateBelow;
		private readonly double          m_accelerateAbove;
		private          double          m_travelMultiplier; // Travel multiplier / range factor
		private readonly ScaleType       m_scale;     // Internal scale type
		private readonly LinkBehaviour   m_linkingBehaviour;
		private readonly bool            m_infiniteRotation;
		private readonly bool            m_topDownVerticalTravel;

		/// <summary>
		/// Copy constructor used to detach a knob from a cached shared instance before its
		/// multiplier is changed.
		/// </summary>
		public KnobSettings(KnobSettings other) : this(other.Inverted, other.AccelerateBelow, other.AccelerateAbove, other.TravelMultiplier, other.Scale, other.LinkingBehaviour, other.InfiniteRotation, other.TopDownVerticalTravel) {
		}

		public bool           Inverted => this.m_inverted;         // Create polarity inverse of the knob
		public double         AccelerateBelow => this.m_accelerateBelow;
		public double         AccelerateAbove => this.m_accelerateAbove;
		public double         TravelMultiplier {
			get => this.m_travelMultiplier;
			set => this.m_travelMultiplier = value;      // Travel multiplier / range factor
		}
		public ScaleType      Scale => this.m_scale;      // Internal scale type
		public LinkBehaviour  LinkingBehaviour => this.m_linkingBehaviour;
		public bool           InfiniteRotation => this.m_infiniteRotation;
		public bool           TopDownVerticalTravel => this.m_topDownVerticalTravel;
	}

	/// <summary>
	/// Cache key made of the only three options that vary among shared settings. The other options
	/// are always the defaults for cached instances.
	/// </summary>
	private class KnobSettingsKey : IEquatable<KnobSettingsKey> {
		public KnobSettingsKey(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour) {
			this.m_travelMultiplier = travelMultiplier;
			this.m_scale = scale;
			this.m_linkingBehaviour = linkingBehaviour;
		}

		private readonly double          m_travelMultiplier;    // Travel multiplier / range factor
		private readonly ScaleType       m_scale;     // Internal scale type
		private readonly LinkBehaviour   m_linkingBehaviour;

		private double          TravelMultiplier => this.m_travelMultiplier;    // Travel multiplier / range factor
		private ScaleType       Scale => this.m_scale;     // Internal scale type
		private LinkBehaviour   LinkingBehaviour => this.m_linkingBehaviour;

		/// <summary>
		/// The doubles are compared with ==, so the multipliers must match exactly.
		/// </summary>
		public bool Equals(KnobSettingsKey other) {
			return other != null &&
			       this.TravelMultiplier == other.TravelMultiplier &&
			       this.Scale == other.Scale &&
			       this.LinkingBehaviour == other.LinkingBehaviour;
		}

		public override bool Equals(object other) {
			if (other == null) return false;
			return other is KnobSettingsKey && this.Equals((KnobSettingsKey) other);
		}

		/// <summary>
		/// XOR of the three field hashes. Equal keys give equal hashes, which the Dictionary lookup
		/// requires.
		/// </summary>
		public override int GetHashCode() {
			return this.TravelMultiplier.GetHashCode() ^ this.Scale.GetHashCode() ^ this.LinkingBehaviour.GetHashCode();
		}
	}

	private static readonly    SeverityTraceSource s_traceSource    = new SeverityTraceSource("KnobGenericAssignerFunction");
	/// <summary>
	/// Entries are only added, never removed. Many knobs can hold references to the same value.
	/// </summary>
	private static readonly    Dictionary<KnobSettingsKey, KnobSettings> s_sharedSettings      = new Dictionary<KnobSettingsKey, KnobSettings>();
	/// <summary>
	/// Guards both the dictionary and the shared-instance check in the TravelMultiplier setter.
	/// </summary>
	private static readonly    Object              s_sharedSettingsLock  = new Object();
	/// <summary>
	/// May refer to a cached instance shared with other knobs, so it is never mutated in place
	/// while it is still in the cache.
	/// </summary>
	private                    KnobSettings m_settings;

	protected const bool DefaultInverted = false;
	protected const double DefaultTravelMultiplier = 1.0;
	protected const ScaleType DefaultScaleType = ScaleType.Linear;
	protected const LinkBehaviour DefaultLinkingBehaviour = LinkBehaviour.Auto;
	protected const bool DefaultInfiniteRotation = false;
	protected const bool DefaultTopDownVerticalTravel = false;

	public bool Inverted => this.m_settings.Inverted;
	public ScaleType Scale => this.m_settings.Scale;
	public LinkBehaviour LinkingBehaviour => this.m_settings.LinkingBehaviour;
	public bool InfiniteRotation => this.m_settings.InfiniteRotation;
	public bool TopDownVerticalTravel => this.m_settings.TopDownVerticalTravel;
	public double AccelerateBelow => this.m_settings.AccelerateBelow;
	public double AccelerateAbove => this.m_settings.AccelerateAbove;

	public double TravelMultiplier {
		get => this.m_settings.TravelMultiplier;
		set {
			lock (KnobGenericAssignerFunction.s_sharedSettingsLock) {
				// KnobSettings does not override Equals, so Contains compares references. Only an
				// instance actually held in the cache gets copied, which keeps other knobs and the
				// cache entry's key unaffected. After the first copy, later sets change the
				// private copy directly.
				if (s_sharedSettings.Values.Contains(this.m_settings)) {
					this.m_settings = new KnobSettings(this.m_settings);
				}
				this.m_settings.TravelMultiplier = value;
			}

			// Called only after the lock is released.
			this.PrepareAgain();
		}
	}

	/// <summary>
	/// Looks up a cached instance by key, or creates and stores one. A new instance is built with
	/// exactly the defaults the constructor checks for, so sharing it never changes a knob's
	/// options.
	/// </summary>
	private static KnobSettings GetSharedSettings(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour) {
		KnobSettings resultData;
		lock (KnobGenericAssignerFunction.s_sharedSettingsLock) {
			KnobSettingsKey key = new KnobSettingsKey(travelMultiplier, scale, linkingBehaviour);

			if (!KnobGenericAssignerFunction.s_sharedSettings.TryGetValue(key, out resultData)) {
				resultData = new KnobSettings(false, Double.NaN, Double.NaN, travelMultiplier, scale, linkingBehaviour, false, false);
				KnobGenericAssignerFunction.s_sharedSettings.Add(key, resultData);
			}
		}

		return resultData;
	}


	public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction) {
		ignoreAction = false;
		RealValueEventArgs realRawInputVal;
		if ((realRawInputVal = linkedRawInputVal as RealValueEventArgs) == null) {
			KnobGenericAssignerFunction.s_traceSource.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not a RealValueEventArgs");
			KnobGenericAssignerFunction.s_traceSource.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
			throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), linkedRawInputVal, "linkedRawInputVal is not a RealValueEventArgs");
		}

		double retValue;
		RealGenericFunction riFunc;
		if ((riFunc = this.GenericFunction as RealGenericFunction) == null) {
			KnobGenericAssignerFunction.s_traceSource.TraceEvent(TraceEventType.Error, 0, "genericFunc isn't a RealGenericFunction - Not limiting range");
			throw new InvalidOperationException("genericFunc isn't a RealGenericFunction");
		}

		// NaN input is not clamped. The action is flagged to be ignored, GroupedMin is returned as
		// a placeholder, and an assertion is raised.
		if (Double.IsNaN(realRawInputVal.RealValue)) {
			ignoreAction = true;
			retValue = riFunc.GroupedMin;
			PriroraAssert.Assert(false, "KnobGenericAssignerFunction.AssignerAction: linkedRawInputVal contains NaN.");
		} else if (realRawInputVal.RealValue > riFunc.GroupedMax) {
			retValue = riFunc.GroupedMax;
		} else if (realRawInputVal.RealValue < riFunc.GroupedMin) {
			retValue = riFunc.GroupedMin;
		} else {
			retValue = realRawInputVal.RealValue;
		}

		return new RealValueEventArgs(retValue);
	}

	public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal) {
		RealValueEventArgs currentDispValue = currentDisplayVal as RealValueEventArgs;
		RealValueEventArgs newVal = currentVal as RealValueEventArgs;
		ValueEventArgs retVal;
		// If either value is not real, the mismatch is logged and the display value is returned
		// unchanged.
		if (currentDispValue == null || newVal == null) {
			KnobGenericAssignerFunction.s_traceSource.TraceEvent(TraceEventType.Error, 0, "ConvertToOutput called, but value isn't RealValueEventArgs {0} {1}", currentDisplayVal.GetType(), currentVal.GetType());
			retVal = currentDisplayVal;
		} else {
			// The output carries both the current display value and the new value.
			retVal = new DisplayRealValueEventArgs(currentDispValue.RealValue, newVal.RealValue);
		}

		return retVal;
	}

	public KnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, String[] legends, RealGenericFunction genFunc, Boolean inverted = DefaultInverted, ScaleType scale = DefaultScaleType, Double accelerateBelow = Double.NaN, Double accelerateAbove = Double.NaN, Double travelMultiplier = DefaultTravelMultiplier, DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown, LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour, Boolean infiniteRotation = DefaultInfiniteRotation, Boolean topDownVerticalTravel = DefaultTopDownVerticalTravel) : base(functionId, displayAs, legends, genFunc, displayUnits) {
		// Shared settings are used only when every option outside the cache key has its default
		// value. Otherwise the knob gets its own instance.
		if (!inverted && Double.IsNaN(accelerateBelow) && Double.IsNaN(accelerateAbove) && !infiniteRotation && !topDownVerticalTravel) {
			this.m_settings = KnobGenericAssignerFunction.GetSharedSettings(travelMultiplier, scale, linkingBehaviour);
		} else {
			this.m_settings = new KnobSettings(inverted, accelerateBelow, accelerateAbove, travelMultiplier, scale, linkingBehaviour, infiniteRotation, topDownVerticalTravel);
		}
	}

	public KnobGenericAssignerFunction(String name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, String[] legends, RealGenericFunction genFunc, Boolean inverted = DefaultInverted, ScaleType scale = DefaultScaleType, Double accelerateBelow = Double.NaN, Double accelerateAbove = Double.NaN, Double travelMultiplier = DefaultTravelMultiplier, DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown, LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour, Boolean infiniteRotation = DefaultInfiniteRotation, Boolean topDownVerticalTravel = DefaultTopDownVerticalTravel) : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation, topDownVerticalTravel) {
	}

	protected override void CollatePrepareData() {
		// Existing RealPrepareEventArgs are reused. Anything else, including null, is replaced
		// with a new object.
		RealPrepareEventArgs prepDat = this.PrepareData as RealPrepareEventArgs;
		if (prepDat == null) {
			prepDat = new RealPrepareEventArgs();
			this.PrepareData = prepDat;
		}

		// GenericFunction is cast directly to RealGenericFunction for the range and scaled limits.
		prepDat.TravelMin = ((RealGenericFunction)this.GenericFunction).GroupedMin;
		prepDat.TravelMax = ((RealGenericFunction)this.GenericFunction).GroupedMax;
		prepDat.TravelMultiplier = this.TravelMultiplier;
		prepDat.TravelInverted = this.Inverted;
		prepDat.MappingScale = this.Scale;
		prepDat.AccelerateBelow = this.AccelerateBelow;
		prepDat.AccelerateAbove = this.AccelerateAbove;
		prepDat.ScaledMin = ((RealGenericFunction)this.GenericFunction).MinScaledValue;
		prepDat.ScaledMax = ((RealGenericFunction)this.GenericFunction).MaxScaledValue;
		prepDat.InfiniteRotation = this.InfiniteRotation;
		prepDat.TopDownVerticalTravel = this.TopDownVerticalTravel;

		// The base call runs after every knob field has been filled in.
		base.CollatePrepareData();
	}

	protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue) {
		// The new input display value is the default result, and it is returned unchanged when the
		// value types do not match.
		ValueEventArgs ret = inputFunctionNewDisplayValue;
		
		InputRealValueEventArgs realValueEventArgs = rawInputValue as InputRealValueEventArgs;
		// In Absolute linking mode the raw input is taken as the value itself, with no relative
		// calculation.
		if (realValueEventArgs != null && realValueEventArgs.LinkingMode == RealValueLinkingMode.Absolute) {
			ret = rawInputValue;
		} else {
			RealValueEventArgs oldInputDisplayValue = inputFunctionPreviousDisplayValue as RealValueEventArgs;
			RealValueEventArgs newInputDisplayValue = inputFunctionNewDisplayValue as RealValueEventArgs;
			RealValueEventArgs myOldValue = this.GenericFunction.CurrentDisplayValue as RealValueEventArgs;

			// Both the input's old and new display values must be real, and so must this
			// function's current display value. Otherwise the mismatch is only logged.
			if (oldInputDisplayValue == null || newInputDisplayValue == null) {
				s_traceSource.TraceEvent(TraceEventType.Error, 0, "GetLinkedInputValue called, but value isn't RealValueEventArgs {0} {1}.", inputFunctionPreviousDisplayValue.GetType(), inputFunctionNewDisplayValue.GetType());
			} else if (myOldValue == null) {
				s_traceSource.TraceEvent(TraceEventType.Error, 0, "GetLinkedInputValue called but function's value isn't RealValueEventArgs {0}.", this.GenericFunction.CurrentDisplayValue.GetType());
			} else {
				Double oldInput = oldInputDisplayValue.RealValue;
				Double newInput = newInputDisplayValue.RealValue;
				Double myOld = myOldValue.RealValue;

				Double newVal;
				LinkBehaviour linkingBehaviour = this.LinkingBehaviour;
				if (linkingBehaviour == LinkBehaviour.Auto) {
					// Auto picks Factor for FactorRelativeMasterSlaveGenericGrouping and Offset
					// for any other grouping.
					if (this.GenericFunction.GenericGrouping is FactorRelativeMasterSlaveGenericGrouping) {
						linkingBehaviour = LinkBehaviour.Factor;
					} else {
						linkingBehaviour = LinkBehaviour.Offset;
					}
				}

				if (linkingBehaviour == LinkBehaviour.Factor) {
					PriroraAssert.Assert(oldInput != 0.0);
					// When the input stays at zero, this knob keeps its own value.
					if (newInput == 0.0 && oldInput == 0.0) {
						newVal = myOld;
					} else {
						// Example: myOld 4, oldInput 2, newInput 3 gives 4 × 1.5 = 6.
						newVal = myOld*(newInput/oldInput);
					}
				} else {
					PriroraAssert.Assert(linkingBehaviour == LinkBehaviour.Offset);
					// Example: myOld 5, oldInput 2, newInput 3 gives 5 + 1 = 6.
					newVal = myOld + (newInput - oldInput);
				}

				// With infinite rotation, a value that leaves the grouped range is wrapped back by
				// the range span instead of being clamped later.
				if (this.InfiniteRotation) {
					RealGenericFunction riFunc;
					if ((riFunc = this.GenericFunction as RealGenericFunction) != null) {
						Double funcMin = riFunc.GroupedMin;
						Double funcMax = riFunc.GroupedMax;
						if (newVal < funcMin || newVal > funcMax) {
							// Example: with min 0, max 360 and newVal 370, this computes
							// PositiveMod(370, 360) + 0.
							newVal = (ModMathsUtils.PositiveMod(newVal - funcMin, funcMax - funcMin)) + funcMin;
						}
					}
				}

				ret = new RealValueEventArgs(newVal);
			}
		}

		return ret;
	}
}
}
