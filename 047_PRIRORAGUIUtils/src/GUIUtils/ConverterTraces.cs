using System.Diagnostics;
using PRIRORA.Severity;


namespace GUIUtils
{
    /// <summary>
    /// Shared by all converters of this module; the last constructor argument is false while in
    /// design mode.
    /// </summary>
    internal static class ConverterTraces
    {
        //The severity trace source used for
        //all the traces of the converters in the GUIUtils module
        public static SeverityTraceSource Source = new SeverityTraceSource("Converters", SourceLevels.Error, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode);
    }
}
