/*
 * Provides one static trace source, named "EnumGenericAssignerFunction", shared within the
 * assembly.
 */
namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.Severity;

    internal static class EnumGenericAssignerFunctionTrace
    {
        public static SeverityTraceSource traceSource = new SeverityTraceSource("EnumGenericAssignerFunction");
    }
}
