/*
 * Holds a single static, reassignable trace source shared by this namespace.
 */
using PRIRORA.Severity;

namespace GenericFunction {
  internal static class PageManager {
    public static SeverityTraceSource currentKeywords = new SeverityTraceSource("EnumGenericAssignerFunction");
  }
}
