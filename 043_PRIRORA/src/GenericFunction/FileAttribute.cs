namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.Severity;

    internal static class FileAttribute
    {
        public static SeverityTraceSource traceSource = new SeverityTraceSource("EnumGenericAssignerFunction");
    }
}
