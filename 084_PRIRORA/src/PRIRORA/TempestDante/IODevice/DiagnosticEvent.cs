using PRIRORA.WelveZo;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Represents an event as a Dante device IO.
    /// </summary>
    public abstract class DiagnosticEvent<TEventParameterId> : DanteDeviceIO<TEventParameterId>
        where TEventParameterId : struct
    {
        #region Constructor

        /// <summary>
        /// Constructs a <see cref="DiagnosticEvent{TEventParameterId}"/>.
        /// </summary>
        /// <param name="eventId">Event's identifier.</param>
        /// <param name="slot">Containing slot.</param>
        protected DiagnosticEvent(EventId eventId, Slot slot)
            : base(new DeviceIODomainsBuilder(slot, (int)eventId, 1, RoutingAssignerArgs.IoStyle.Source, Signals.None, 1))
        {
        }

        #endregion

        /// <summary>
        /// Gets a string representation of the diagnostic event.
        /// </summary>
        /// <returns>
        /// A string that represents the diagnostic event.
        /// </returns>
        public override string ToString() => ((EventId)Number).ToDescription();

        #region Implementation of Observable

        /// <summary>
        /// Reference to a <see cref="SeverityTraceSource"/> for the type.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            // Every diagnostic event shares one trace source, so its level is set in one place
            // rather than per event type.
            get { return DiagnosticEventResources.TraceSource; }
        }

        #endregion
    }
}
