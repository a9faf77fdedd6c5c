/*
 * Holds one shared static trace source, created with the category string "Converters", for
 * converter code to log through.
 */
using PRIRORA.Severity;

namespace GUIUtils {
    static class ConverterTrace {
        public static SeverityTraceSource Source = new SeverityTraceSource("Converters");
    }
}
