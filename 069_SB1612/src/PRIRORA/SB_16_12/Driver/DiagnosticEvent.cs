using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;


namespace PRIRORA.SB_16_12.Driver
{
    /// <summary>
    /// Implements a software event (such as a diagnostic event) exposed by an SB_16_12 device driver.
    /// </summary>
    public sealed class DiagnosticEvent : TempestDante.IODevice.DiagnosticEvent<DiagnosticEventParameterId>
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="DiagnosticEvent"/> class.
        /// </summary>
        /// <param name="eventId">Event identifier</param>
        /// <param name="slot">A reference to the slot for the device which owns this event.</param>
        internal DiagnosticEvent(EventId eventId, Slot slot) : base(eventId, slot) { }
    }
}
