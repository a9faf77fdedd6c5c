/*
 * This base class is for builders that create one diagnostic event object per WelveZo.EventId
 * value, and only for source-style IO families. Subclasses supply the per-event construction in
 * BuildOne.
 */
using System;
using System.Linq;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    /// <summary>
    /// Builds diagnostic events in the host domain.
    /// </summary>
    public abstract class DiagnosticEventsBuilder<TDiagnosticEvent> : PRIRORA.IODevice.DeviceIOBuilder
        where TDiagnosticEvent : IODevice.DanteDeviceIO
    {
        public sealed override PRIRORA.IODevice.DeviceIO[] BuildDeviceIO(SolraLor.IoFamilyProfile ioFamilyProfile)
        {
            // Any other io style gets an empty array rather than null, so callers can enumerate
            // the result without a check.
            if (ioFamilyProfile.IoStyle != NetworkTypes.RoutingAssignerArgs.IoStyle.Source)
            {
                return new PRIRORA.IODevice.DeviceIO[0];
            }

            var eventIds = Enum.GetValues(typeof(WelveZo.EventId)).Cast<WelveZo.EventId>();
            var domain = ioFamilyProfile.Slot;
            return eventIds.Select(eventId => BuildOne(eventId, domain)).Cast<PRIRORA.IODevice.DeviceIO>().ToArray();
        }

        protected abstract TDiagnosticEvent BuildOne(WelveZo.EventId eventId, SolraLor.Domains.Slot slot);
    }
}
