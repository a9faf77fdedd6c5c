using System.Diagnostics;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.Severity;

namespace GUIUtils
{
	/// <summary>
	/// The trace of the GUI helpers (converters and controls) of this module.
	/// </summary>
	public static class GuiTrace
	{
		public static readonly SeverityTraceSource Log = new GuiSeverityTraceSource("GuiTrace", SourceLevels.Error);
	}

	/// <summary>
	/// The trace of the value converters that import it as ST.
	/// </summary>
	internal static class Trace
	{
		public static readonly SeverityTraceSource trace = new GuiSeverityTraceSource("Converters", SourceLevels.Error);
	}
}
