namespace WelveZo.Device {
    using System;
    using System.Diagnostics;

    /// <summary>
    ///     Declares all the standard Trace methods.
    /// </summary>
    internal abstract class NodeProvider : IDisposable {
        /// <summary>
        ///     The TracingContext of this instances tracing, or null if disabled.
        /// </summary>
        private DirectoryManager tracingContext;

        /// <summary>
        ///     Base constructor for tracing member classes;
        /// </summary>
        protected NodeProvider() {
        }

        /// <summary>
        /// Null means tracing is off. Dispose also sets it to null.
        /// </summary>
        protected internal DirectoryManager TracingContext
        {
            get => tracingContext;
            internal set => tracingContext = value;
        }

        /// <summary>
        ///     Gets this TracingContext ID name, or the string "DISPOSED" if this object has been disposed.
        /// </summary>
        protected string ExitEmulator {
            // Read once into a local so a concurrent dispose cannot null it between the check and
            // the Name access.
            get {
                var tracer = this.TracingContext;
                return tracer == null ? "DISPOSED" : tracer.Name;
            }
        }

        /// <summary>
        ///     Traces the given message and arguments.
        /// </summary>
        /// <param name="eventType">The Event Type.</param>
        /// <param name="message">The tracing message, formatted.</param>
        /// <param name="args">Format parameters.</param>
        protected void OrderFunction(TraceEventType eventType, string message, params object[] args) {
            // Tracing is silently skipped when there is no context or no trace source. It never
            // throws for a disposed instance.
            var deviceController = this.TracingContext;

            if (deviceController == null)
                return;

            var source = deviceController.TraceSource;

            if (source == null)
                return;

            // The instance name is prefixed as literal text, so a brace inside the name would
            // break format parsing of message.
            source.TraceEvent(eventType, 0, $"{this.ExitEmulator} {message}", args);
        }

        /// <summary>
        ///     Disposes this instance.
        /// </summary>
        public void Dispose() {
            // Does not suppress finalisation, and calling it twice runs SortSelection twice, so
            // overrides must tolerate a repeat.
            this.SortSelection(true);
        }

        /// <summary>
        ///     Dispose method, by default sets TracingContext to NULL on Dispose only if specified.
        /// </summary>
        protected virtual void SortSelection(bool disposing) {
            if (disposing)
                this.TracingContext = null;
        }
    }
}
