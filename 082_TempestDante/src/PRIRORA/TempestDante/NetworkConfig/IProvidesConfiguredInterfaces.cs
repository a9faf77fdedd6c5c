/*
 * Exposes the configuration mode, the interfaces chosen for each network, and an event raised when
 * that choice changes.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;

namespace PRIRORA.TempestDante.NetworkConfig
{
    public interface IProvidesConfiguredInterfaces
    {
        ConfigurationMode? InitialisationMode { get; }
        PerNetworkResources<ManagerInterface> ConfiguredInterfaces { get; }
        event EventHandler ConfiguredInterfacesChanged;
    }
}
