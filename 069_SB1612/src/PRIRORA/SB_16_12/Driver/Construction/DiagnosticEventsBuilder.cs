/*
 * Creates one DiagnosticEvent for each event id and slot that the generic DiagnosticEventsBuilder
 * base requests.
 */
using PRIRORA.WelveZo;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    internal sealed class DiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        }
    }
}
