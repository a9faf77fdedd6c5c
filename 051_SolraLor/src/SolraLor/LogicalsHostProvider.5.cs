/*
 * Registers a single Host named "Logicals" when constructed, and later finds it by resolving that
 * name. The constructor throws if registration fails, so an instance exists only once the host is
 * in the domains manager.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using System;

internal sealed class LogicalsHostProvider : DomainRegistrarBase, IProvidesLogicalsHost
{
  private const string LogicalsName = "Logicals";

  internal LogicalsHostProvider()
  {
    this.RegisterLogicalsHost();
  }

  public Address LogicalsHostAddress
  {
    get
    {
      // The address is resolved by name on every read rather than cached.
      return this.Domains.Resolve(new DomainName(LogicalsHostProvider.LogicalsName), RoutingAssignerArgs.IoStyle.LocalIn);
    }
  }

  public Host LogicalsHost
  {
    get
    {
      Address hostAddress = this.LogicalsHostAddress;
      // Anything other than a host-level address holding a Host domain is reported as an
      // improperly registered Logicals host.
      if (hostAddress.IsHostID)
      {
        Host domain = this.Domains.GetDomain(hostAddress) as Host;
        if (domain != null)
          return domain;
      }
      throw new InvalidOperationException("Logicals Host is not properly registered");
    }
  }

  private void RegisterLogicalsHost()
  {
    DeviceID deviceID = new DeviceID(LogicalsHostProvider.LogicalsName);
    PRIRORA.NetworkTypes.IODevice.Classification classification = new PRIRORA.NetworkTypes.IODevice.Classification(LogicalsHostProvider.LogicalsName, false);
    // The device ID, classification and host name all use the same "Logicals" text, and the host
    // starts Online.
    Host domain = new Host(LogicalsHostProvider.LogicalsName, deviceID, classification) { NetStatus = NetworkStatus.Online };
    if (!this.Domains.RegisterDomain(domain))
      throw new InvalidOperationException("Logicals host domain could not be registered");
  }
}
}
