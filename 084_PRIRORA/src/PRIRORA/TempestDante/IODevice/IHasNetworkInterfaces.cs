/*
 * Exposes device connections held per network, alongside a NetworkConnectionsChanged event for
 * listeners.
 */
using PRIRORA.DanteDotNet;
using DanteFacade.ConMon;
using System;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IHasNetworkInterfaces
    {
        PerNetworkResources<DeviceConnection> NetworkConnections { get; }

        event EventHandler NetworkConnectionsChanged;
    }
}
