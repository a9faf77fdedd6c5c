namespace WelveZo.Device
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Base class for other cross domain arguments classes.
    /// </summary>
    internal abstract class PluginQueue : IDisposable
    {
        private ActivatorQueue tracingContext;

        protected PluginQueue()
        {
        }

        /// <summary>
        /// Gives the trace context.
        /// </summary>
        /// <value>The trace context.</value>
        protected internal ActivatorQueue TracingContext
        {
            get
            {
                return tracingContext;
            }

            internal set
            {
                tracingContext = value;
            }
        }

        /// <summary>
        /// Gives the trace context name.
        /// </summary>
        /// <value>The trace context name.</value>
        protected string CopyActivity
        {
            get
            {
                var context = TracingContext;
                // Once disposed the context is null and the prefix becomes "DISPOSED".
                return context != null ? context.Name : "DISPOSED";
            }
        }

        protected void QuoteStream(TraceEventType eventType, string format, params object[] args)
        {
            var context = TracingContext;

            // Tracing is silently skipped after disposal or when no trace source is set, so this
            // is safe to call at any time.
            if (context == null)
            {
                return;
            }

            var traceSource = context.TraceSource;

            if (traceSource == null)
            {
                return;
            }

            // The context name is put in front of the format, so it is part of the format string.
            // A name containing braces would be read as format placeholders.
            traceSource.TraceEvent(eventType, 0, CopyActivity + " " + format, args);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Always passes true. There is no finalizer, so the false path is never taken from
            // here.
            UncheckRegistry(true);
        }

        /// <summary>
        /// Disposes, or appears to dispose, of the object's unmanaged resources.
        /// </summary>
        /// <param name="canDisposeManagedResources">If true then the derived can and should dispose of any managed resources being held. If false it should not, although if it is holding managed resources and has no other reference to them it should either a) assert or b) leak the managed resource.</param>
        protected virtual void UncheckRegistry(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Clearing the context disables any later tracing from this instance.
                TracingContext = null;
            }
        }
    }
}
