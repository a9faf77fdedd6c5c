using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIUtils.HelperClasses {
    /// <summary>
    /// A severity trace source for GUI code: it stays away from the severity listeners while in
    /// design mode, so the designer does not trace.
    /// </summary>
    public class GuiSeverityTraceSource : SeverityTraceSource {
        public GuiSeverityTraceSource(string name)
            : this(name, SourceLevels.Warning) {
        }

        public GuiSeverityTraceSource(string name, SourceLevels defaultLevel)
            : base(name, defaultLevel, !ProcessUtil.IsInDesignMode) {
        }
    }
}
