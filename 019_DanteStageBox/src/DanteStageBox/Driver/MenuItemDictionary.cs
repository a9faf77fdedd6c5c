/*
 * Runs a timed gain sweep over a fixed set of stage box drivers, moving a gain between a low and a
 * high bound and back again. Properties set the sweep duration, step count and bounds, and each
 * change recomputes the timer interval or the per-step increment. SaveBuilder starts a repeating
 * timer from the low bound, each tick moves the gain one step and sends it to every
 * PartitionCollection item of every device, and DisposeEditor stops the timer. Timer ticks run on
 * a thread-pool thread, apart from the caller that sets properties.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.IODevice.Parameter;

namespace DanteStageBox.Driver
{
	internal sealed class MenuItemDictionary : IDisposable
	{
		public const uint containerHeader = 1000u;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("AutomatedGainChangeProgramme");

		private volatile bool disposed;

		private readonly ConditionInfo[] devices;

		private float lowGain;

		private readonly Timer timer;

		private float currentGain;

		private float gainStep;

		private double sweepDuration = 10000.0;

		private uint stepCount = 500u;

		private float highGain = 1f;

		public double FormatNetwork
		{
			get
			{
				return sweepDuration;
			}
			set
			{
				PriroraAssert.Assert(value >= 2.0);
				if (timer.Enabled)
				{
					throw new InvalidOperationException("Can not change sweep duration while programme is underway");
				}
				sweepDuration = value;
				// The interval is sweepDuration divided by stepCount; the defaults of 10000 ms and
				// 500 steps give 20 ms, so one low-to-high pass takes the whole duration.
				timer.Interval = StepInterval;
			}
		}

		public uint UnregisterCommand
		{
			get
			{
				return stepCount;
			}
			set
			{
				PriroraAssert.Assert(value > 1);
				stepCount = value;
				timer.Interval = StepInterval;
				UpdateGainStep();
			}
		}

		public float ListOptions
		{
			get
			{
				return lowGain;
			}
			set
			{
				lowGain = value;
				// Keeps the high bound at least 1 above the low bound by moving the high bound:
				// with high at 1, setting low to 5 makes high 6.
				if (lowGain >= highGain - 1f)
				{
					highGain = lowGain + 1f;
				}
				UpdateGainStep();
			}
		}

		public float HideDomain
		{
			get
			{
				return highGain;
			}
			set
			{
				highGain = value;
				// Mirrors the low setter but moves the low bound instead: with low at 5, setting
				// high to 3 makes low 2.
				if (highGain <= lowGain + 1f)
				{
					lowGain = highGain - 1f;
				}
				UpdateGainStep();
			}
		}

		public bool SortEditor => timer.Enabled;

		private double StepInterval => (float)FormatNetwork / (float)UnregisterCommand;

		public MenuItemDictionary(IEnumerable<ConditionInfo> targets)
		{
			PriroraAssert.Assert(targets != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(targets, (ConditionInfo device) => device != null));
			devices = targets.ToArray();
			timer = new Timer(StepInterval)
			{
				AutoReset = true
			};
			timer.Elapsed += OnTimerElapsed;
			UpdateGainStep();
		}

		public bool SaveBuilder()
		{
			if (SortEditor)
			{
				return false;
			}
			currentGain = ListOptions;
			timer.Start();
			return true;
		}

		public bool DisposeEditor()
		{
			if (!SortEditor)
			{
				return false;
			}
			timer.Stop();
			return true;
		}

		private void UpdateGainStep()
		{
			// The defaults (low 0, high 1, 500 steps) give 0.002 per tick. Step flips the sign at
			// each bound, so the value is positive only until the first bound is reached.
			gainStep = (HideDomain - ListOptions) / (float)UnregisterCommand;
		}

		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("Timer_Elapsed");
				Step();
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", new object[1]
				{
					ex
				});
				// Otherwise the error is only traced, and the timer keeps ticking.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void Step()
		{
			float num = currentGain + gainStep;
			// Reaching or passing either bound clamps the gain to that bound and reverses
			// direction, so the gain bounces. For example, from 0.998 with a step of 0.002 the
			// gain lands on 1, and the next tick goes back to 0.998.
			if (num >= HideDomain)
			{
				gainStep *= -1f;
				num = HideDomain;
			}
			else if (num <= ListOptions)
			{
				gainStep *= -1f;
				num = ListOptions;
			}
			ApplyGain(num);
			currentGain = num;
		}

		private void ApplyGain(float gain)
		{
			foreach (PartitionCollection item in devices.SelectMany((ConditionInfo device) => device.DanteDeviceIO).OfType<PartitionCollection>())
			{
				item.SplitOptions.RequestSet(gain);
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (disposing && !disposed)
			{
				timer.Elapsed -= OnTimerElapsed;
				timer.Stop();
				timer.Dispose();
				disposed = true;
			}
		}
	}
}
