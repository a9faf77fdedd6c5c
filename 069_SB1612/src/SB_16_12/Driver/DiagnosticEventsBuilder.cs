/*
 * Creates one DiagnosticEvent for each event id and slot that the generic
 * DiagnosticEventsBuilder<DiagnosticEvent> base passes to BuildOne.
 */
using PRIRORA.WelveZo;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_16_12.Driver
{
    internal sealed class DiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        public DiagnosticEventsBuilder()
        {
        }

        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        }
    }
}
