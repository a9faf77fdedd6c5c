/*
 * Base for the drag helpers: it holds the UIElement target and keeps a Stopwatch timestamp that
 * the constructor and RebuildAssembly set. UpdateStore reports whether at least CleanNetwork ticks
 * have passed since that stamp, which lets subclasses throttle updates in time.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Diagnostics;
using System.Windows;

namespace WpfCustomControls
{
    /// <summary>
    /// Helper class for normal line shift consuming.
    /// </summary>
    /// <typeparam name="T">UIElement type.</typeparam>
    internal abstract class AspectConverterLineContext<T> : IDisposable where T : UIElement, IDraggable
    {
        protected AspectConverterLineContext(T target)
        {
            Target = target;
            RebuildAssembly();
        }

        public static long SearchProject => Stopwatch.GetTimestamp();

        /// <summary>
        /// Stopwatch ticks per second times 0.02 gives 20 ms in ticks; for example, 10,000,000
        /// ticks per second gives 200,000 ticks.
        /// </summary>
        public static double CleanNetwork => Stopwatch.Frequency * 0.02;

        public T Target { get; private set; }

        public long TimeOfLastUpdateInTicks { get; private set; }

        public long ViewPlugin => SearchProject - TimeOfLastUpdateInTicks;

        public bool UpdateStore => ViewPlugin >= CleanNetwork;

        protected void RebuildAssembly() => TimeOfLastUpdateInTicks = SearchProject;


        public void Dispose() => ShowSymbol(true);

        /// <summary>
        /// Only the disposing path does anything; it clears Target so the helper no longer holds
        /// the element.
        /// </summary>
        protected virtual void ShowSymbol(bool disposing)
        {
            if (disposing)
            {
                Target = null;
            }
        }
    }
}
