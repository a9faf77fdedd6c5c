/*
 * Provides one static trace source, created at class initialization, for shared use.
 */
using PRIRORA.Severity;
namespace GenericFunction
{
    internal static class NetworkFactory
    {
        public static SeverityTraceSource rootVersion = new SeverityTraceSource("EnumGenericAssignerFunction");
    }
}
