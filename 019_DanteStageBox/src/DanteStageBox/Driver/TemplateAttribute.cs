/*
 * Builds each diagnostic event for the base builder by pairing the given event id with its slot.
 */
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace DanteStageBox.Driver
{
    internal sealed class TemplateAttribute : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot) => new DiagnosticEvent(eventId, slot);
    }
}
