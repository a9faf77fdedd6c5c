using System.Diagnostics;

namespace DanteFacade
{
	/// <summary>The trace sources of the facade, one per area.</summary>
	internal static class Trace2
	{
		internal enum ID
		{
			Client,
			ManagerClient,
			DomainHandler,
		}

		/// <summary>A trace source named "DanteFacade.&lt;id&gt;", at warning level until configured.</summary>
		internal static TraceSource CreateDefaultTrace(ID id)
		{
			return new TraceSource("DanteFacade." + id, SourceLevels.Warning);
		}
	}
}
