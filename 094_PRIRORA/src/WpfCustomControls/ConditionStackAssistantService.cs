/*
 * Base for drag helpers that throttle updates. It holds the target element and the Stopwatch
 * timestamp of the last update, and reports whether enough time has passed for another. Derived
 * classes call EditXmlFile after each applied step to restart the interval.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace WpfCustomControls
{   
    internal abstract class ConditionStackAssistantService<T> : IDisposable where T : UIElement, PRIRORA.WpfCustomControls.Modification.IDraggable
    {
        private T target;
        private long timeOfLastUpdateInTicks;
        protected ConditionStackAssistantService(T target)
        {
            Target = target;
            // The clock starts at construction, so a move that comes within the interval of
            // creation is already held back.
            EditXmlFile();
        }
        public static long DisposeSymbol
        {
            get { return Stopwatch.GetTimestamp(); }
        }
        public static double ExitEmulator
        {
            // This is the number of ticks in 0.02 seconds, a 20 ms minimum interval; at a
            // frequency of 10,000,000 Hz that is 200,000 ticks.
            get { return Stopwatch.Frequency * 0.02d; }
        }
        public T Target
        {
            get { return target; }
            private set { target = value; }
        }
        public long TimeOfLastUpdateInTicks
        {
            get { return timeOfLastUpdateInTicks; }
            private set { timeOfLastUpdateInTicks = value; }
        }
        public long ListEmulator
        {
            get{ return DisposeSymbol - TimeOfLastUpdateInTicks; }
        }
        public bool DeployView
        {
            get { return ListEmulator >= ExitEmulator; }
        }
        protected void EditXmlFile()
        {
            TimeOfLastUpdateInTicks = DisposeSymbol;
        }
        public void Dispose()
        {
            DeployFunction(true);
        }
        protected virtual void DeployFunction(bool disposing)
        {
            if (disposing)
                Target = default(T);
        }
    }
}
