/*
 * Makes each diagnostic event for the stage box as a plain DiagnosticEvent carrying the event id
 * and slot it is asked to build.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using WelveZo;
    using TempestDante.IODevice.Construction;
    using SolraLor.Domains;

    internal sealed class StageBoxDiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        }
    }
}
