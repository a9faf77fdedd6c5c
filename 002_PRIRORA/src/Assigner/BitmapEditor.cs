using PRIRORA.Severity;

namespace Assigner
{
    /// <summary>
    /// Holds the trace source.
    /// </summary>
    internal static class BitmapEditor
    {
        /// <summary>
        /// Specifies trace.
        /// </summary>
        public static SeverityTraceSource Trace { get; } =
            new SeverityTraceSource("EnumToSwitch");
    }
}
