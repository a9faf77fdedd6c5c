/*
 * Keeps a mic gain parameter's range in step with a pad switch, an optional continuous range
 * offset and an optional buddy-gain flag. The accumulator adds up range shifts from the switch and
 * the offset parameter, and its change event triggers UpdateGainRange. When the buddy-gain flag
 * reads true, the switch is made read-only and the switched shift is suspended. Any change to the
 * flag reruns MicGain.ConfigureMicGainRange with the flag and the accumulated shift. The
 * ResolveDeployment setter moves the ValueUpdated subscription from the old parameter to the new
 * one.
 */
using System;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice.Control;

namespace DanteStageBox.Driver
{
	// attaches a mic gain control GainRangeShiftAccumulator and a switch to allow for buddygain
	internal sealed class PageSerializer : HardwareObject
	{
		private GainRangeShiftAccumulator rangeShiftAccumulator = new GainRangeShiftAccumulator();
		private GainDeviceParameter gainParameter;
		private SwitchDeviceParameter switchParameter;
		private BoolParameter buddyGainParameter;

		public PageSerializer(GainDeviceParameter gainParameter, SwitchDeviceParameter switchParameter)
		{
			this.gainParameter = gainParameter;
			this.switchParameter = switchParameter;
			rangeShiftAccumulator.AccumulatedRangeShiftChanged += OnAccumulatedRangeShiftChanged;
			// switchParameter must be non-null, and its NetParameter must be a BoolParameter, or
			// the cast throws. The switch is registered with a shift of -20.0.
			rangeShiftAccumulator.AttachSwitchedRangeShifter((BoolParameter)switchParameter.NetParameter, -20.0f);
		}

		public BoolParameter ResolveDeployment
		{
			get { return buddyGainParameter; }
			set
			{
				// Assigning the same instance again returns early, which avoids subscribing twice
				// and a needless update.
				if (object.ReferenceEquals(buddyGainParameter, value))
				{
					return;
				}

				if (buddyGainParameter != null)
				{
					buddyGainParameter.ValueUpdated -= OnBuddyGainUpdated;
				}
				buddyGainParameter = value;
				if (buddyGainParameter != null)
				{
					buddyGainParameter.ValueUpdated += OnBuddyGainUpdated;
				}
				// This also runs when the value is set to null. The flag then reads false, so the
				// switch is made writable and the switched shift is resumed.
				UpdateBuddyGain();
			}
		}

		/// <summary>
		/// Changes from the offset parameter reach the gain range only through
		/// OnAccumulatedRangeShiftChanged.
		/// </summary>
		public void BuildOutline(IntParameter rangeOffsetParameter)
		{
			rangeShiftAccumulator.SetContinuousRangeOffsetter(rangeOffsetParameter);
		}

		private bool UseBuddyGain
		{
			get
			{
				BoolParameter networkParameter = buddyGainParameter;
				bool value;
				// A parameter that is unset or unreadable counts as buddy gain off.
				if ((networkParameter != null) && networkParameter.GetValue(out value))
				{
					return value;
				}
				return false;
			}
		}

		private void UpdateBuddyGain()
		{
			bool useBuddyGain = UseBuddyGain;
			if (switchParameter != null)
			{
				// While buddy gain is on, the pad switch is made read-only, and its range shift is
				// suspended below.
				switchParameter.UpdateReadOnly(this, useBuddyGain);
			}
			if (rangeShiftAccumulator != null)
			{
				rangeShiftAccumulator.SwitchedRangeShiftingIsSuspended = useBuddyGain;
			}
			UpdateGainRange();
		}

		private void UpdateGainRange()
		{
			if (gainParameter != null)
			{
				// gainParameter is cleared before ResolveDeployment during Dispose, so this guard
				// skips the call, even though rangeShiftAccumulator is null by then.
				MicGain.ConfigureMicGainRange(gainParameter.Range, UseBuddyGain, rangeShiftAccumulator.AccumulatedRangeShift);
			}
		}

		private void OnBuddyGainUpdated(object sender, ParameterValueEventArgs<bool> e)
		{
			UpdateBuddyGain();
		}

		private void OnAccumulatedRangeShiftChanged(object sender, EventArgs e)
		{
			UpdateGainRange();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (rangeShiftAccumulator != null)
					{
						rangeShiftAccumulator.Dispose();
						rangeShiftAccumulator = null;
					}
					switchParameter = null;
					gainParameter = null;
					// Going through the setter unsubscribes OnBuddyGainUpdated. The update that
					// follows finds the other fields already null and does nothing else.
					ResolveDeployment = null;
				}
			}
			finally
			{
				// The finally block ensures base disposal runs even if disposing the accumulator
				// throws.
				base.Dispose(disposing);
			}
		}
	}
}
