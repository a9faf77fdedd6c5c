/*
 * Base for the drag helpers: holds the target element and the Stopwatch timestamp of the last
 * applied update. InsertEmulator reports whether at least 0.02 s has passed since then. Derived
 * classes call CopyCondition after each applied move, and the caller checks the interval before
 * the next one.
 */
using System;
using System.Windows;
using System.Diagnostics;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal abstract class IconInvokerViewOptions<T> : IDisposable where T : UIElement, IDraggable
    {
        protected IconInvokerViewOptions(T target)
        {
            Target = target;
            // Stamping the time at construction means no move passes the check until 0.02 s after
            // creation.
            CopyCondition();
        }

        public static long DeployCommand => Stopwatch.GetTimestamp();
        /// <summary>
        /// The number of Stopwatch ticks in 0.02 s. For example, a frequency of 10,000,000 ticks
        /// per second gives 200,000.
        /// </summary>
        public static double ReplacePage => Stopwatch.Frequency * 0.02;

        public T Target { get; private set; }

        public long TimeOfLastUpdateInTicks { get; private set; }
        public long UpdateStub => DeployCommand - TimeOfLastUpdateInTicks;
        public bool InsertEmulator => UpdateStub >= ReplacePage;

        protected void CopyCondition()
        {
            TimeOfLastUpdateInTicks = DeployCommand;
        }

        public void Dispose()
        {
            this.BatchBuildEmulator(true);
        }

        protected virtual void BatchBuildEmulator(bool isDisposing)
        {
            if (isDisposing)
            {
                // Disposing only drops the reference to the target.
                this.Target = null;
            }
        }

    }
}
