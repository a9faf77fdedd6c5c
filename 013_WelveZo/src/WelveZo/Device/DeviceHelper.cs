/*
 * Gives derived helpers a shared tracing context and disposal pattern. Trace writes through the
 * context's TraceSource with the device name prefixed, and Dispose clears the context, after which
 * tracing stops.
 */
using System;
using System.Diagnostics;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;


namespace WelveZo.Device
{
    /// <summary>
    /// Defines function that the components have in common merely for the sake
    /// of code reuse.
    /// </summary>
    internal abstract class DeviceHelper : IDisposable
    {
        private ITracingContext tracingContext;

        protected DeviceHelper()
        {

        }

   
        protected internal ITracingContext TracingContext
        {
            get { return tracingContext; }
            internal set { tracingContext = value; }
        }


        protected String DeviceName
        {
            get
            {
                var cc = TracingContext;
                if (cc == null)
                {
                    // Only the tracing context is checked, so a helper whose context was never set
                    // also reports this name.
                    return "DISPOSED";

                }
                return cc.Name;
            }
        }

        protected void Trace(TraceEventType eventType, String format, params Object[] args)
        {
            var context = TracingContext;
            if (context == null)
            {
                return;
            }
            var eventSource = context.TraceSource;
            if (eventSource == null)
            {
                return;
            }
            // The event id is always 0, and the device name plus a space is prefixed to the format
            // before args are applied.
            eventSource.TraceEvent(eventType, 0, DeviceName + " " + format, args);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The derived classes shown call this from finally, after releasing their own
                // references.
                TracingContext = null;
            }


        }
    }
}
