namespace SB_32_24.Driver
{
	using PRIRORA.WelveZo;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SB_32_24.Driver;
	using PRIRORA.TempestDante.IODevice.Construction;

	///<inheritdoc cref="DiagnosticEventsBuilder{TDiagnosticEvent}"/>
	internal sealed class ContextLoader : DiagnosticEventsBuilder<DiagnosticEvent>
	{
		/// <summary>
		/// Implementation of the <see cref="DiagnosticEventsBuilder{TDiagnosticEvent}.BuildOne"/> virtual method.
		/// </summary>
		protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
		{
			// Builds one event for each event and slot pair the base builder supplies.
			return new DiagnosticEvent(eventId, slot);
		}
	}
}
