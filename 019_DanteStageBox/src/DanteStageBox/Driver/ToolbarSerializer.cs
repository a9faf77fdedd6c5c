/*
 * Runs a repeating gain sweep. A System.Timers.Timer fires every sweep duration divided by the
 * step count, and each tick moves the current gain one step, reverses direction at the high or low
 * limit, and requests that gain on every PartitionLoader channel of the given devices. The
 * properties set the duration, step count and both limits, and each change recomputes the interval
 * or the step. DisableAddin starts from the low limit and ClearDirectory stops. Dispose detaches
 * the handler and releases the timer. Ticks run on timer threads, apart from the thread that sets
 * the properties.
 */
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace DanteStageBox.Driver
{
    internal sealed class ToolbarSerializer : IDisposable
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource( "AutomatedGainChangeProgramme" );

        /* PROPERTIES. */

        public const uint activeUserData = 1000;
        /// <summary>
        /// With the defaults of 10000 ms and 500 steps, the tick interval is 20 ms; duration
        /// changes are refused while the timer runs.
        /// </summary>
        public double CopyLine { get { return sweepDurationMs; } set { PriroraAssert.Assert( value >= 2d ); if ( timer.Enabled ) { throw new InvalidOperationException( "Can not change sweep duration while programme is underway" ); } else { sweepDurationMs = value; timer.Interval = TimerInterval; } } }
        /// <summary>
        /// Also resets the gain step. With the default limits 0 and 1 and 500 steps, each tick
        /// moves the gain by 0.002.
        /// </summary>
        public uint SaveMemory { get { return stepCount; } set { PriroraAssert.Assert( value > 1 ); stepCount = value; timer.Interval = TimerInterval; UpdateGainStep(); } }
        public float ProcessStore
        {
            get { return lowGain; }
            // Raises high when needed to keep it at least 1 above low; for example, high 5 then
            // low 6 makes high 7.
            set { lowGain = value; if ( lowGain >= highGain - 1 ) { highGain = lowGain + 1; } UpdateGainStep(); }
        }
        public float EnableDisk
        {
            get { return highGain; }
            // Counterpart of ProcessStore: lowers low whenever high comes within 1 of it.
            set { highGain = value; if ( highGain <= lowGain + 1 ) { lowGain = highGain - 1; } UpdateGainStep(); }
        }
        public bool InsertBuilder { get { return timer.Enabled; } }
        /// <summary>
        /// Returns false if already running; otherwise resets the current gain, so each start
        /// begins at the low limit.
        /// </summary>
        public bool DisableAddin() { if ( InsertBuilder ) { return false; } currentGain = ProcessStore; timer.Start(); return true; }
        public bool ClearDirectory() { if ( InsertBuilder == false ) { return false; } timer.Stop(); return true; }

        /* INTERNAL. */

        private volatile bool disposed;

        private readonly DriveSite[] devices;

        private float lowGain;
        private readonly Timer timer;
        private float currentGain;
        private float gainStep;
        private double sweepDurationMs = 10000;
        private uint stepCount = 500;
        /// <summary>
        /// Default limits 0 and 1 sit exactly at the minimum gap of 1 that the gain setters
        /// enforce.
        /// </summary>
        private float highGain = 1;

        /* (de)Construction. */

        public ToolbarSerializer( IEnumerable<DriveSite> devices )
        {
            PriroraAssert.Assert( devices != null );
            PriroraAssert.Assert( PriroraAssert.ForAll( devices , ( c ) => c != null ) );

            this.devices = devices.ToArray();
            // Created stopped; AutoReset keeps it firing at every interval until Stop is called.
            this.timer = new Timer( TimerInterval ) { AutoReset = true };
            this.timer.Elapsed += OnTimerElapsed;
            // Sets the initial step from the default limits and step count.
            UpdateGainStep();
        }

        /* PRIVATE. */

        private double TimerInterval { get { return (float)this.CopyLine / (float)this.SaveMemory; } }
        private void UpdateGainStep()
        {
            // Since the setters keep high above low, this is positive, so any recompute sets the
            // sweep direction back to upward.
            this.gainStep = ( this.EnableDisk - this.ProcessStore ) / (float)this.SaveMemory;
        }
        private void OnTimerElapsed( object sender, ElapsedEventArgs e )
        {
            try
            {
                ThreadManager.AddAndSetDebugName( "Timer_Elapsed" );
                StepGain();
            }
            catch ( Exception ex )
            {
                trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", ex );
                // Rethrows only when unhandled exceptions are set to end the process; otherwise
                // the failure is logged and later ticks continue.
                if ( ProcessUtil.UnhandledExceptionsTerminateProcess == true ) { throw; }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        private void StepGain()
        {
            // For example, with low 0, high 1 and step 0.4, the gain goes 0.4 then 0.8; 1.2 clamps
            // to 1 and the step becomes -0.4. It then goes 0.6 then 0.2, and -0.2 clamps to 0,
            // flipping the step again.
            float gain = this.currentGain + this.gainStep;
            if ( gain >= this.EnableDisk )
            {
                this.gainStep *= -1;
                gain = this.EnableDisk;
            }
            else if ( gain <= this.ProcessStore )
            {
                this.gainStep *= -1;
                gain = this.ProcessStore;
            }
            ApplyGain( gain );
            // Stored only after ApplyGain returns, so the next tick steps from the last gain that
            // was sent.
            this.currentGain = gain;
        }
        private void ApplyGain( float gain )
        {
            // Devices and their channels are enumerated afresh on each tick; only channels of type
            // PartitionLoader receive the gain.
            foreach ( PartitionLoader input in this.devices.SelectMany( c => c.DanteDeviceIO ).OfType<PartitionLoader>() )
            {
                input.ClearCondition.RequestSet( gain );
            }
        }

        /* IDisposable. */

        public void Dispose()
        {
            Dispose( true );
        }
        private void Dispose( bool disposing )
        {
            // The disposed flag turns repeat calls into no-ops, and nothing is done when disposing
            // is false.
            if ( disposing == true && this.disposed == false )
            {
                this.timer.Elapsed -= OnTimerElapsed;
                this.timer.Stop();
                this.timer.Dispose();
                this.disposed = true;
            }
        }
    }
}
