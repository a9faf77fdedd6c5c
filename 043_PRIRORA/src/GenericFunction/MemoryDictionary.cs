/*
 * Keeps one shared trace source named EnumGenericAssignerFunction for logging.
 */
namespace GenericFunction
{
    using PRIRORA.Severity;

    internal static class MemoryDictionary
    {
        public static SeverityTraceSource captionList = new SeverityTraceSource ("EnumGenericAssignerFunction");
    }
}
