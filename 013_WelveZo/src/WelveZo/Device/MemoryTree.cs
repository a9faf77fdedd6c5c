using System;
using System.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// The base class for classes in this namespace.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type is thread-safe.
    /// </para>
    /// </remarks>
    internal abstract class MemoryTree : IDisposable
    {
        /// <summary>
        /// Gets the trace context used in this component or null if none is being used.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Once this has been disposed of or has been <see cref="Dispose"/>-ed this 
        /// property will return null.
        /// </para>
        /// </remarks>
        /// <value>
        /// The tracing context.
        /// </value>
        protected internal ConditionManager? TracingContext { get; internal set; }

        /// <summary>
        /// After disposal the context is null, so the trace prefix falls back to a fixed text.
        /// </summary>
        protected string EditDevice => TracingContext?.Name ?? "DISPOSED";

        /// <summary>
        /// A convenience method that traces the specified string.
        /// </summary>
        /// <param name="eventType">
        /// The <see cref="System.Diagnostics.TraceEventType"/> to use when tracing.
        /// </param>
        /// <param name="format">
        /// The String to trace.
        /// </param>
        /// <param name="args">
        /// Any arguments that format may require.
        /// </param>
        protected void LoadSelection(TraceEventType eventType, string format, params object[] args)
        {
            // Tracing is skipped silently when there is no context, either because none was ever
            // set or because the object has been disposed.
            TraceSource source = TracingContext?.TraceSource;
            if (source == null)
                return;

            // The name is joined into the format string, so any braces in it would be read as
            // format placeholders.
            source.TraceEvent(eventType, 0, EditDevice + " " + format, args);
        }

        /// <summary>
        /// There is no finalizer or GC.SuppressFinalize here; derived types release their state
        /// only through SelectQueue(true).
        /// </summary>
        public void Dispose()
        {
            SelectQueue(true);
        }

        /// <summary>
        /// Takes a value indicating whether the object is being disposed of.
        /// </summary>
        /// <param name="disposing">
        /// A value indicating whether the object is disposing of.
        /// </param>
        protected virtual void SelectQueue(bool disposing)
        {
            // Dropping the context makes every later LoadSelection call do nothing.
            if (disposing)
                TracingContext = null;
        }
    }
}
