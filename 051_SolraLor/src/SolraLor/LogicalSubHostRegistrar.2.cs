/*
 * Keeps one sub-host domain per owning host under the Logicals host, using the owning host's value
 * as the sub-host number. For example, a HostID with value 7 maps to sub-host 7 of the logicals
 * host's address. GetSubHost looks one up and creates and registers it only when asked to.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System;
using System.Linq;

internal sealed class LogicalSubHostRegistrar : DomainRegistrarBase
{
  private readonly LogicalsHostProvider logicalsHost;

  internal LogicalSubHostRegistrar(LogicalsHostProvider logicalsHost)
  {
    this.logicalsHost = logicalsHost;
  }

  public SubHost[] SubHosts
  {
    get
    {
      // The cast throws if any sub-domain of the logicals host is not a SubHost.
      return this.Domains.GetSubDomains(this.logicalsHost.LogicalsHostAddress, RoutingAssignerArgs.IoStyle.LocalIn, Signals.None).Cast<SubHost>().ToArray<SubHost>();
    }
  }

  public Address GetSubHostAddress(HostID hostId)
  {
    return new Address(this.logicalsHost.LogicalsHostAddress.HostID, hostId.Value);
  }

  public SubHost GetSubHost(HostID hostId, bool create = false)
  {
    Address address = this.GetSubHostAddress(hostId);
    SubHost domain = this.Domains.GetDomain(address) as SubHost;
    if (domain != null)
      return domain;
    if (!create)
      return (SubHost) null;
    return this.CreateSubHost(hostId);
  }

  private SubHost CreateSubHost(HostID hostId)
  {
    ushort num = this.GetSubHostAddress(hostId).SubHost;
    string name = hostId.ToString();
    // The sub-host is named with the owning host's ToString text.
    SubHost domain = new SubHost(this.logicalsHost.LogicalsHost, num, name);
    if (!this.Domains.RegisterDomain(domain))
      throw new InvalidOperationException();
    return domain;
  }
}
}
