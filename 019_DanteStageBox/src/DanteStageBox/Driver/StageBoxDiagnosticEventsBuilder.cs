/*
 * Plugs into DiagnosticEventsBuilder by overriding BuildOne, which turns each event id and slot
 * into a new DiagnosticEvent and adds no other behaviour.
 */
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Factory for producing <see cref="DiagnosticEvent"/>.
    /// </summary>
    sealed class StageBoxDiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        #region Others
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        }
        #endregion
    }
}
