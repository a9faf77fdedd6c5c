/*
 * Drives a repeating gain sweep on a System.Timers.Timer that fires every SweepDuration /
 * StepCount ms. Each tick moves a current gain by mStep, reverses at HighGain or LowGain, and
 * requests that gain on every UncompensatedInputChannelDriver of the held devices. The LowGain,
 * HighGain and StepCount setters recompute mStep, and SweepDuration and StepCount reset the
 * interval. Settings are applied before Start; Dispose unhooks and releases the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Sweeps the gain of every UncompensatedInputChannelDriver channel on the given devices up from LowGain to
    /// HighGain and back, one step per timer tick, until stopped or disposed.
    /// </summary>
    sealed class AutomatedGainChangeProgramme : IDisposable
    {
        #region Constructors
        public AutomatedGainChangeProgramme(IEnumerable<UncompensatedStageBoxDeviceDriver> devices)
        {
            PriroraAssert.Assert(devices != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(devices, device => device != null));
            mDevices = devices.ToArray();
            // AutoReset makes the timer fire repeatedly until stopped; with the defaults the
            // interval is 10000 / 500 = 20 ms.
            mTimer          = new Timer(StepInterval) { AutoReset = true };
            mTimer.Elapsed += OnTimerElapsed;
            // Sets the first step from the field defaults: (1 - 0) / 500 = 0.002 per tick.
            UpdateStep();
        }
        #endregion

        #region Privates
        static readonly SeverityTraceSource trace = new SeverityTraceSource("AutomatedGainChangeProgramme");
        #endregion

        #region Others
        public double SweepDuration
        {
            get { return mSweepDuration; }
            set
            {
                PriroraAssert.Assert(value >= 2);
                // Changing the duration while the timer runs throws, so it must be set before
                // Start.
                if (mTimer.Enabled)
                    throw new InvalidOperationException("Can not change sweep duration while programme is underway");
                mSweepDuration = value;
                mTimer.Interval = StepInterval;
            }
        }

        public uint StepCount
        {
            get { return mStepCount; }
            set
            {
                PriroraAssert.Assert(value > 1);
                mStepCount = value;
                mTimer.Interval = StepInterval;
                UpdateStep();
            }
        }

        public float LowGain
        {
            get { return mLowGain; }
            set
            {
                mLowGain = value;
                // Keeps the bounds at least 1 apart so UpdateStep yields a positive step: LowGain
                // 5 with HighGain 1 raises HighGain to 6.
                if (mLowGain >= mHighGain - 1)
                    mHighGain = mLowGain + 1;
                UpdateStep();
            }
        }

        public float HighGain
        {
            get { return mHighGain; }
            set
            {
                mHighGain = value;
                // Mirrors the LowGain rule by moving LowGain: HighGain 0.5 with LowGain 0 lowers
                // LowGain to -0.5.
                if (mHighGain <= mLowGain + 1)
                    mLowGain = mHighGain - 1;
                UpdateStep();
            }
        }

        public bool IsRunning { get { return mTimer.Enabled; } }

        public bool Start()
        {
            if (IsRunning)
                return false;
            mCurrentGain = LowGain;
            mTimer.Start();
            return true;
        }

        public bool Stop()
        {
            if (!IsRunning)
                return false;
            mTimer.Stop();
            return true;
        }

        /// <summary>
        /// A sweep from LowGain to HighGain takes StepCount ticks, so it lasts about SweepDuration,
        /// and a full up-and-down cycle lasts about twice that.
        /// </summary>
        double StepInterval { get { return (float)SweepDuration / StepCount; } }

        void UpdateStep() { mStep = (HighGain - LowGain) / StepCount; }

        void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Timer_Elapsed");
                StepGain();
                return;
            }
            catch (Exception ex)
            {
                // Errors are traced and rethrown only when the process is set to end on unhandled
                // exceptions; otherwise that tick is dropped and the timer keeps firing.
                trace.TraceEvent(TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
                return;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void StepGain()
        {
            float gain = mCurrentGain + mStep;
            // Overshooting a bound clamps to it and flips mStep: at 0.999 with step 0.002 the gain
            // is clamped to 1 and the step becomes -0.002.
            if (gain >= HighGain) // Sweep complete, begin down-sweep.
            {
                mStep *= -1;
                gain    = HighGain;
            }
            else if (gain <= LowGain) // end down-sweep
            {
                mStep *= -1;
                gain    = LowGain;
            }
            SetGains(gain);
            mCurrentGain = gain;
        }

        void SetGains(float newGain)
        {
            // Channels are gathered afresh on each tick, and only UncompensatedInputChannelDriver
            // inputs are changed.
            var gcc = mDevices.SelectMany(d => d.DanteDeviceIO).OfType<UncompensatedInputChannelDriver>();
            foreach (var gc in gcc)
                gc.Gain.RequestSet(newGain);
        }
        #endregion

        #region IDisposable

        public void Dispose() { Dispose(true); }

        void Dispose(bool disposing)
        {
            if (disposing && !mDisposed)
            {
                // Unhooking first keeps later Elapsed events from reaching StepGain; mDisposed
                // makes repeat calls do nothing.
                mTimer.Elapsed -= OnTimerElapsed;
                mTimer.Stop();
                mTimer.Dispose();
                mDisposed = true;
            }
        }
        #endregion

        #region Constants
        public const uint OneSecond_ms = 1000;
        #endregion

        #region Member variables
        readonly Timer              mTimer;
        volatile bool mDisposed;
        readonly UncompensatedStageBoxDeviceDriver[] mDevices;
        float mStep;
        float mCurrentGain;

        double mSweepDuration = 10000;
        uint mStepCount = 500;
        float mLowGain;
        float mHighGain = 1;
        #endregion
    }
}
