/*
 * Holds one static trace source, shared by all code that reads this field.
 */
using PRIRORA.Severity;

namespace PRIRORA.Assigner {
    static class BitmapFactory {
        public static SeverityTraceSource activePath = new SeverityTraceSource("EnumToSwitch", true);
    }
}
