/*
 * Exposes one shared static trace source, created once when the class is first used.
 */
using PRIRORA.Severity;

namespace GenericFunction
{
    internal static class ProjectCollection
    {
        public static SeverityTraceSource nameAvailable =
            new SeverityTraceSource("EnumGenericAssignerFunction");
    }
}
