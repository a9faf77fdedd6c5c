/*
 * Creates one named trace source once and shares it through a static read-only property.
 */
using PRIRORA.Severity;

namespace Assigner
{
    static class AssemblyConverter
    {
        static readonly SeverityTraceSource trace = new SeverityTraceSource("EnumToSwitch");
        public static SeverityTraceSource Trace
        {
            get { return trace; }
        }
    }
}
