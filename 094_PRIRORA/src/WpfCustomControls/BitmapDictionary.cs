/*
 * Wraps one UIElement target and throttles drag updates by time. The constructor and subclasses
 * stamp the current Stopwatch timestamp through MarkUpdated. IsUpdateDue then reports whether a
 * fixed interval has passed since that stamp.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Diagnostics;
using System.Windows;

namespace WpfCustomControls
{
    abstract internal
    class
    DragHelperBase<T> : IDisposable
        where T:
        UIElement,
        IDraggable
    {

        
        protected
        DragHelperBase(T target) 
        {

            Target = target;

            // Starting the clock here means no update is due until one full interval after
            // construction.
            MarkUpdated();

        }


        public static long CurrentTicks => Stopwatch.GetTimestamp();

        /// <summary>
        /// Frequency is ticks per second, so this is 20 ms worth of ticks; at 10,000,000 ticks per
        /// second it is 200,000.
        /// </summary>
        public static double UpdateIntervalInTicks => Stopwatch.Frequency * .02D;


        private
        T target;

        public
        T
        Target
        {
            get => target;
            private set => target = value;
        }


        private
        long timeOfLastUpdateInTicks;

        public
        long
        TimeOfLastUpdateInTicks
        {
            get => timeOfLastUpdateInTicks;
            private set => timeOfLastUpdateInTicks = value;
        }

        
        public
        long
        TicksSinceLastUpdate =>
        CurrentTicks - TimeOfLastUpdateInTicks;


        
        public
        bool
        IsUpdateDue =>
        TicksSinceLastUpdate >= UpdateIntervalInTicks;


        protected 
        void
        MarkUpdated() =>
        TimeOfLastUpdateInTicks = CurrentTicks;


        
        public
        void
        Dispose() => Dispose(
                                      true
                                    );


        
        virtual
        protected
        void
        Dispose(bool disposing)
        {
            // Drops the reference to the target element.
            if (disposing) Target = default(T);
        }

    }

}
