/*
 * Runs a background thread that, until application shutdown begins, raises Event once per 150 ms
 * slot with two blink flags derived from the system tick count. Every subscriber therefore blinks
 * in step. Each FlashThread constructed starts its own loop. The same FlashDataEventArgs instance
 * is reused for every event, so handlers should copy the flags rather than keep the object.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public class FlashDataEventArgs : EventArgs
    {
        public bool FastFlashOn { get; set; }
        public bool FlashOn { get; set; }
    }

    public class FlashThread : Singleton<FlashThread>
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("FlashThread");
        private    readonly FlashDataEventArgs   flashData = new FlashDataEventArgs();

        public FlashThread()
        {
            var thread = new Thread(this.FlashLoop) { IsBackground = true, Name = "LEDFlashThread" };
            thread.Start();
            ThreadManager.Add(thread);
        }

        public event EventHandler<FlashDataEventArgs> Event;

        private void FlashLoop()
        {
            ThreadManager.Add((string)null);
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Masking with int.MaxValue keeps the tick count non-negative after it wraps.
                // Dividing by 150 and taking mod 8 gives phases 0 to 7, one per 150 ms, repeating
                // every 1200 ms. Example: tick 1000 gives 6.
                var phase = (Environment.TickCount & int.MaxValue) / 150 % 8;

                // Copying the delegate first means an unsubscribe between the null check and the
                // call cannot leave a null handler.
                var handler = this.Event;
                if (handler != null)
                {
                    // Bit 0 toggles each slot, so the fast flash is 150 ms on and 150 ms off. Bit
                    // 2 is set for phases 4 to 7, so the normal flash is 600 ms on and 600 ms off.
                    this.flashData.FastFlashOn = (phase & 1) != 0;
                    this.flashData.FlashOn = (phase & 4) != 0;
                    handler.Invoke(this, this.flashData);
                }

                traceSource.TraceEvent(TraceEventType.Information, 0, "Flashing {0}", phase);

                var elapsedInPeriod = (Environment.TickCount & int.MaxValue) % 150;
                // Sleeps to the next 150 ms boundary plus 75 ms, so each wake-up lands mid-slot,
                // away from the boundary. Example: 40 ms into a slot gives a 185 ms sleep, and
                // later passes sleep about 150 ms.
                Thread.Sleep(150 - elapsedInPeriod + 75);
            }
        }
    }
}
