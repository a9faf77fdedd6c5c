using System;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Adds and removes event handlers on an event's delegate field without a lock: the field is
    /// replaced with Interlocked.CompareExchange, retrying while another thread changed it first.
    /// </summary>
    public static class EventHandlerExtensions
    {
        public static void ThreadSafeAdd(ref EventHandler field, EventHandler handler)
        {
            EventHandler current = field, seen;
            do
            {
                seen = current;
                current = Interlocked.CompareExchange(ref field, (EventHandler)Delegate.Combine(seen, handler), seen);
            }
            while (current != seen);
        }

        public static void ThreadSafeRemove(ref EventHandler field, EventHandler handler)
        {
            EventHandler current = field, seen;
            do
            {
                seen = current;
                current = Interlocked.CompareExchange(ref field, (EventHandler)Delegate.Remove(seen, handler), seen);
            }
            while (current != seen);
        }
    }
}
