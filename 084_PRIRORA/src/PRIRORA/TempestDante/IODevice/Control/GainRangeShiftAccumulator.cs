using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// Accumulates multiple gain range shift contributions, and provides a convenient place to collect and then apply them as an aggregate to some other Gain DeviceParameter's native gain value.
	/// The AccumulatedRangeShift will be the sum of the latest child gain and the range shift amounts provided by all active contributors subscribed via AttachSwitchedRangeShifter.
	/// </summary>
	public class GainRangeShiftAccumulator : HardwareObject
	{
		/// <summary>
		/// Guards the child gain parameter, both offset collections and the suspended flag; every
		/// network event handler takes it before touching them.
		/// </summary>
		private readonly object m_ContextLock = new object();
		private Parameter m_ChildGainParameter;
		private float m_LastChildGain;
		/// <summary>
		/// Maps each attached switch to its offset amount. Re-attaching the same switch overwrites
		/// its amount but adds another ValueUpdated subscription.
		/// </summary>
		private Dictionary<Parameter<bool>, float> m_SwitchedGainOffsetSourcesToAmounts;
		/// <summary>
		/// Holds the switches currently counted as on. The attach path can add a switch that is
		/// already listed, and then its amount is summed twice.
		/// </summary>
		private List<Parameter<bool>> m_ActiveGainOffsetSources;
		private float m_ActiveGainOffset;
		private float m_AccumulatedRangeShift;
		private bool m_SwitchedRangeShiftingIsSuspended;

		public GainRangeShiftAccumulator()
		{ }

		/// <summary>
		/// Provides the known cumulative previous gain offset by which to shift the value of the "child gain" when the child gain is updated from the network.
		/// </summary>
		[PublicAPI]
		public float AccumulatedRangeShift
		{
			get
			{
				return m_AccumulatedRangeShift;
			}
			// Skips the event unless the value really moved. For example, a shift of 6.0 that is
			// recomputed as 6.0 raises nothing.
			private set
			{
				// If this offset hasn't actually changed
				if (Math.Abs(m_AccumulatedRangeShift - value) <= float.Epsilon)
				{
					return;
				}

				m_AccumulatedRangeShift = value;
				RaiseAccumulatedRangeShiftChanged();
			}
		}

		public bool SwitchedRangeShiftingIsSuspended
		{
			get
			{
				return m_SwitchedRangeShiftingIsSuspended;
			}
			// Clearing suspension re-sums the active offsets, so offsets are restored at once
			// without waiting for a switch to change.
			set
			{
				lock (m_ContextLock)
				{
					// If this hasn't actually changed
					if (m_SwitchedRangeShiftingIsSuspended == value)
					{
						return;
					}

					m_SwitchedRangeShiftingIsSuspended = value;
					UpdateActiveGainOffset();
				}
			}
		}

		public event EventHandler AccumulatedRangeShiftChanged;

		private void RaiseAccumulatedRangeShiftChanged()
		{
			EventHandler handler = AccumulatedRangeShiftChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// This is the network parameter to which this gain accumulator listens to:
		/// its value is used as the "gain" parameter for this accumulator's calculations.
		/// When paired with an observable gain parameter, the AccumulatedRangeShift property can be used to ensure that it reports the gain for this observable gain parameter.
		/// </summary>
		[PublicAPI]
		public void SetContinuousRangeOffsetter<TValue>([NotNull] Parameter<TValue> parameter)
			where TValue : IConvertible
		{
			PriroraAssert.Assert(parameter != null);

			lock (m_ContextLock)
			{
				// Only one child gain may be attached, because the handlers subscribed below are
				// never removed.
				if (m_ChildGainParameter != null)
				{
					throw new InvalidOperationException("A continuous range offsetter has already been set.");
				}

				// Update locally - only copies the value from the parameter for local reference - does not push it out
				m_ChildGainParameter = parameter;
				parameter.ValueUpdated += ChildGainValueFromNetwork;

				// If the parameter is ever enabled/disabled, we want to perform our calculations again
				parameter.IsEnabledChanged += ChildGainParameterEnabledStateChanged<TValue>;
				// Seeds the last child gain from the parameter's current value. If no value has
				// been received yet, the shift stays unchanged until one arrives.
				ChildGainParameterEnabledStateChanged(parameter);
			}
		}

		/// <summary>
		/// The sender is cast to Parameter&lt;TGain&gt;, so this handler may only be subscribed to
		/// the parameter of the same type argument.
		/// </summary>
		private void ChildGainParameterEnabledStateChanged<TGain>(object sender, [NotUsed] EventArgs e)
			where TGain : IConvertible
		{
			lock (m_ContextLock)
			{
				ChildGainParameterEnabledStateChanged((Parameter<TGain>)sender);
			}
		}

		private void ChildGainParameterEnabledStateChanged<TGain>([NotNull] Parameter<TGain> parameter)
			where TGain : IConvertible
		{
			PriroraAssert.Assert(parameter != null);

			TGain value;

			if (!parameter.GetValue(out value))
			{
				return;
			}

			// Any IConvertible gain is narrowed to float. For example, an int gain of -12 gives
			// -12f.
			m_LastChildGain = (float)Convert.ToDouble(value);
			UpdateAccumulatedRangeShift();
		}

		private void ChildGainValueFromNetwork<TGain>([NotUsed] object sender, [NotNull] ParameterValueEventArgs<TGain> e)
			where TGain : IConvertible
		{
			lock (m_ContextLock)
			{
				// Overwrites the child part of the sum and keeps the current switched offset. For
				// example, a gain of 3 with a +6 offset active gives a shift of 9.
				m_LastChildGain = (float)Convert.ToDouble(e.Value);
				UpdateAccumulatedRangeShift();
			}
		}

		/// <summary>
		/// The offset amount is only added to the shift while the switch reports true. Attaching
		/// a switch that is already on applies its amount to the shift at once.
		/// </summary>
		public void AttachSwitchedRangeShifter([NotNull] Parameter<bool> switchedOffsetParameter, float offsetAmount)
		{
			PriroraAssert.Assert(switchedOffsetParameter != null);

			lock (m_ContextLock)
			{
				m_SwitchedGainOffsetSourcesToAmounts = m_SwitchedGainOffsetSourcesToAmounts ?? new Dictionary<Parameter<bool>, float>();
				m_SwitchedGainOffsetSourcesToAmounts[switchedOffsetParameter] = offsetAmount;
				switchedOffsetParameter.ValueUpdated += SwitchedRangeShifterValueUpdatedFromNetwork;

				bool fromNetwork;

				// When we first add in a shifter, if its state already exists we will need to apply it to our accumulated range shift
				if (switchedOffsetParameter.GetValue(out fromNetwork) && fromNetwork)
				{
					if (m_ActiveGainOffsetSources == null)
					{
						m_ActiveGainOffsetSources = new List<Parameter<bool>> { switchedOffsetParameter };
					}
					else
					{
						m_ActiveGainOffsetSources.Add(switchedOffsetParameter);
					}
					UpdateActiveGainOffset();
				}
			}
		}

		/// <summary>
		/// Ignores updates from parameters that were never attached, because GetOffsetAmount would
		/// throw for a key that is not in the dictionary.
		/// </summary>
		private void SwitchedRangeShifterValueUpdatedFromNetwork(object sender, [NotNull] ParameterValueEventArgs<bool> e)
		{
			var switchedOffsetParameter = sender as Parameter<bool>;
			PriroraAssert.Assert(switchedOffsetParameter != null);

			lock (m_ContextLock)
			{
				// We don't yet have a context for this new switched offset parameter - it will be Attached before its first value
				if (m_SwitchedGainOffsetSourcesToAmounts == null)
				{
					return;
				}

				// If this parameter doesn't have a registered offset amount, throw it away
				if (!m_SwitchedGainOffsetSourcesToAmounts.ContainsKey(switchedOffsetParameter))
				{
					return;
				}

				ApplySwitchedRangeShifterFromNetwork(switchedOffsetParameter);
			}
		}

		/// <summary>
		/// Forces a switched range shifter to a state, ignoring its current true state, so that its associated range shift offset can be added or removed from the accumulator.
		/// Adding or removing this offset from the accumulator results in a change in the AccumulatedRangeShift property.
		/// </summary>
		public void ForceSwitchedRangeShiftParameterState(Parameter<bool> switchedOffsetParameter, bool forcedValue)
		{
			lock (m_ContextLock)
			{
				ApplySwitchedRangeShifterFromNetwork(switchedOffsetParameter, forcedValue);
			}
		}

		private void ApplySwitchedRangeShifterFromNetwork([NotNull] Parameter<bool> switchedOffsetParameter, bool? forcedValue = null)
		{
			PriroraAssert.Assert(switchedOffsetParameter != null);

			bool stateUpdated;

			if (forcedValue.HasValue)
			{
				stateUpdated = forcedValue.Value;
			}
			else if (!switchedOffsetParameter.GetValue(out stateUpdated))
			{
				return;
			}

			// Adding a switch that is already active, or removing one that is already inactive,
			// returns early, so no recalculation happens.
			if (stateUpdated)
			{
				if (m_ActiveGainOffsetSources == null)
				{
					m_ActiveGainOffsetSources = new List<Parameter<bool>> { switchedOffsetParameter };
				}
				else
				{
					// If this source is already accounted for in the list, do nothing
					if (m_ActiveGainOffsetSources.Contains(switchedOffsetParameter))
					{
						return;
					}
					m_ActiveGainOffsetSources.Add(switchedOffsetParameter);
				}
			}
			else
			{
				// When this parameter was disabled, we should remove it from the list - if it's not there there's nothing to do until it's enabled again
				if (m_ActiveGainOffsetSources == null || !m_ActiveGainOffsetSources.Remove(switchedOffsetParameter))
				{
					return;
				}
			}

			UpdateActiveGainOffset();
		}

		/// <summary>
		/// Updates the relevant range shifting contributions, and then updates our AccumulatedRangeShift result.
		/// </summary>
		private void UpdateActiveGainOffset()
		{
			// While suspended, the active list is still maintained, so resuming restores exactly
			// the switches that are on.
			if (SwitchedRangeShiftingIsSuspended)
			{
				m_ActiveGainOffset = 0;
			}
			else
			{
				// Calculate the new offset
				m_ActiveGainOffset = m_ActiveGainOffsetSources == null ? 0 : m_ActiveGainOffsetSources.Sum(GetOffsetAmount);
			}
			UpdateAccumulatedRangeShift();
		}

		private float GetOffsetAmount(Parameter<bool> arg)
		{
			return m_SwitchedGainOffsetSourcesToAmounts[arg];
		}

		private void UpdateAccumulatedRangeShift()
		{
			// If anything has changed in that calculation, apply the new accumulated range shift
			AccumulatedRangeShift = m_LastChildGain + m_ActiveGainOffset;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					lock (m_ContextLock)
					{
						// Handlers are dropped first so that no change event fires while the
						// collections are being torn down.
						AccumulatedRangeShiftChanged = null;
					
						var switchedGainOffsetSourcesToAmounts = m_SwitchedGainOffsetSourcesToAmounts;
						if (switchedGainOffsetSourcesToAmounts != null)
						{
							foreach (Parameter<bool> source in switchedGainOffsetSourcesToAmounts.Keys)
							{
								// Only the switch subscriptions are removed here. The child gain
								// parameter's handlers stay attached.
								source.ValueUpdated -= SwitchedRangeShifterValueUpdatedFromNetwork;
							}
							switchedGainOffsetSourcesToAmounts.Clear();
						}

						var activeGainOffsetSources = m_ActiveGainOffsetSources;
						if (activeGainOffsetSources != null)
						{
							activeGainOffsetSources.Clear();
						}

						return;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
