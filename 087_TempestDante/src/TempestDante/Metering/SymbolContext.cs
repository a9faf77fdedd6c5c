using PRIRORA.Severity;

namespace TempestDante.Metering
{
    internal static class SymbolContext
    {
        /// <summary>
        /// Shared trace source named for the metering component.
        /// </summary>
        public static readonly SeverityTraceSource ExceptionData = new SeverityTraceSource("TempestDante.Metering");
    }
}
