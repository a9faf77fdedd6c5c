/*
 * Diagnostic event keyed by the stage box's diagnostic parameter ids. Only code in the same
 * assembly can create one, from an event id and a slot.
 */
using PRIRORA.WelveZo;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;

namespace PRIRORA.DanteStageBox.Driver
{
	public sealed class DiagnosticEvent : DiagnosticEvent<DiagnosticEventParameterId>
	{
		internal DiagnosticEvent(EventId eventId, Slot slotId)
			: base(eventId, slotId) {
		}
	}
}
