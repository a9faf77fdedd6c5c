/*
 * Registers a host domain named "Logicals" when constructed and later resolves that host through
 * the shared registry. Construction must succeed before the address and host properties can be
 * used, because both depend on the registration done in the constructor.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
  internal sealed class PaneManager : ControlProvider, IProvidesLogicalsHost
  {
    private const string LogicalsDomainName = "Logicals";

    internal PaneManager ()
    {
      // Registering in the constructor means an instance exists only once the logicals host has
      // been registered; a failure throws instead.
      CopyLine();
    }

    /// <summary>
    /// Resolved by name on every access instead of being stored.
    /// </summary>
    public Address BatchBuildAspect =>
      ResolveRegistry.Resolve (new DomainName (LogicalsDomainName), IoStyle.Input);

    public Host LogicalsHost
    {
      get
      {
        var logicalsHostAddress = BatchBuildAspect;

        // The resolved address must identify a host and its registered domain must actually be a
        // Host; otherwise an exception is thrown.
        if (logicalsHostAddress.IsHostID)
        {
          if (ResolveRegistry.GetDomain (logicalsHostAddress) is Host logicalsHost)
            return logicalsHost;
        }

        throw new InvalidOperationException ("Logicals Host is not properly registered");
      }
    }

    private void CopyLine ()
    {
      var deviceID = new DeviceID (LogicalsDomainName);
      var classification = new Classification (LogicalsDomainName, false);

      // The host is marked online before registration.
      var logicalsHost = new Host (LogicalsDomainName, deviceID, classification)
                         {
                           NetStatus = NetworkStatus.Online,
                         };

      if (!ResolveRegistry.RegisterDomain (logicalsHost))
      {
        throw new InvalidOperationException ("Logicals host domain could not be registered");
      }
    }
  }
}
