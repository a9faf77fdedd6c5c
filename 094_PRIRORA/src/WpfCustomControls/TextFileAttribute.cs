/*
 * Base for the drag helpers, holding the dragged Target and a Stopwatch timestamp of its last
 * update so that subclasses can throttle updates to one per 20 milliseconds.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Diagnostics;
using PRIRORA.WpfCustomControls;

namespace WpfCustomControls {
    internal abstract class TextFileAttribute<T> : IDisposable where T : System.Windows.UIElement, IDraggable {
        public static long ReplaceGroup => Stopwatch.GetTimestamp();
        /// <summary>
        /// With a Frequency of 10,000,000 ticks per second this is 200,000 ticks.
        /// </summary>
        public static double SplitReference => Stopwatch.Frequency * 0.02; //20 milliseconds

        public T Target { get; private set; }
        public long TimeOfLastUpdateInTicks { get; private set; }

        protected TextFileAttribute(T t) {
            Target = t;
            // Stamping the time here makes the first update wait 20 milliseconds after
            // construction.
            NavigateContext();
        }

        public long ReplaceDisk => ReplaceGroup - TimeOfLastUpdateInTicks;

        public bool InsertReference => ReplaceDisk >= SplitReference;

        protected void NavigateContext() => TimeOfLastUpdateInTicks = TextFileAttribute<T>.ReplaceGroup;

        public void Dispose() => EditEditor(true);

        protected virtual void EditEditor(bool disposing) {
            if(disposing) {
                Target = null;
            }
        }
    }
}
