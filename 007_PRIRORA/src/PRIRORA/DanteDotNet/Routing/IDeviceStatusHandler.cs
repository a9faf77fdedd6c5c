/*
 * Contract for tracking a device's status: invalidation, revalidation, a count of query attempts,
 * a received flag and a change event; disposable.
 */
using System;

namespace PRIRORA.DanteDotNet.Routing
{
    public interface IDeviceStatusHandler : IDisposable
    {
        void InvalidateStatus();
        void ValidateStatus();
        int StatusQueryAttempts { get; }
        bool HasReceivedStatus { get; }

        event EventHandler StatusChanged;
    }
}
