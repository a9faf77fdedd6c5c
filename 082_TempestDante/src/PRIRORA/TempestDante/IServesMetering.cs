/*
 * Contracts for a disposable metering service that can be started, stopped and told to drop a
 * device by id; the generic form adds connecting and disconnecting clients of a chosen type.
 */
using System;
using DanteFacade;
using JetBrains.Annotations;

namespace PRIRORA.TempestDante
{
    [UsedImplicitly]
    public interface IServesMetering : IDisposable
    {
        void Start();
        void Stop();
        void RemoveDevice(DeviceId deviceId);
    }

    [UsedImplicitly]
    public interface IServesMetering<TMeteringClient> : IServesMetering
    {
        bool ConnectClient([NotNull] TMeteringClient meteringClient);
        void DisconnectClient(TMeteringClient client);
    }
}
