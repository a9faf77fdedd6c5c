using System.Diagnostics;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// What the GUIUtils module shares between its classes.
	/// </summary>
	public static class GuiUtilsCentralRegistry
	{
		/// <summary>The trace of the GUIUtils module.</summary>
		public static readonly SeverityTraceSource GuiUtilsTrace = new GuiSeverityTraceSource("GUIUtils", SourceLevels.Error);
	}
}
