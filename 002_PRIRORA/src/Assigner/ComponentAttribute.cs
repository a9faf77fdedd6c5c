namespace Assigner
{
    using PRIRORA.Severity;

    internal static class ComponentAttribute
    {
        #region Fields - Constants

        /// <summary> Source for the trace. </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EnumToSwitch");

        #endregion

        #region Properties - Accessors

        /// <summary> Gets the trace source. </summary>
        /// <value> Trace source. </value>
        public static SeverityTraceSource Trace => trace;

        #endregion
    }
}
