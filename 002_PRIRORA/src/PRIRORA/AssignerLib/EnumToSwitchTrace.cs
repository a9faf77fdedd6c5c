namespace PRIRORA.AssignerLib
{
    using PRIRORA.Severity;

    /// <summary>
    /// Provides the trace source used for tracing.
    /// </summary>
    internal static class EnumToSwitchTrace
    {
        /// <summary>
        /// The default severity config object.
        /// </summary>
        private static readonly SeverityTraceSource EnumToSwitchSeverityTrace = new SeverityTraceSource("EnumToSwitch");

        /// <summary>
        /// Gets default severity config object.
        /// </summary>
        public static SeverityTraceSource Trace => EnumToSwitchSeverityTrace;
        
    }
}
