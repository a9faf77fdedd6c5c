/*
 * Supplies the per-event step of a DiagnosticEventsBuilder: BuildOne wraps an event id and its
 * slot in a new DiagnosticEvent. ComponentQueue returns one of these from
 * GetDiagnosticEventsBuilder.
 */
using PRIRORA.WelveZo;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    sealed class ActionResolver : DiagnosticEventsBuilder< DiagnosticEvent >
    {
        protected override DiagnosticEvent BuildOne( EventId eventId, Slot slot )
        {
            return new DiagnosticEvent( eventId, slot );
        }
    }
}
