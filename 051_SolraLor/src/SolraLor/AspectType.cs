/*
 * Manages the sub-host domains that sit under the registered logicals host. Each sub-host address
 * is built from the logicals host's ID plus a caller's host ID, so one caller host maps to one
 * sub-host. Lookups go through the shared domains registry, and ToggleServer creates and registers
 * a missing sub-host only when asked to.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
  internal sealed class AspectType : ControlProvider
  {
    private readonly PaneManager logicalsContext;

    internal AspectType (PaneManager logicalsContext)
    {
      this.logicalsContext = logicalsContext;
    }

    /// <summary>
    /// Lists the existing sub-hosts by querying the registry on each access, so the result reflects
    /// the current registrations.
    /// </summary>
    public SubHost[] ResolveDomain =>
      ResolveRegistry.GetSubDomains (logicalsContext.BatchBuildAspect, IoStyle.Input, PRIRORA.SolraLor.Signals.None)
                     .Cast<SubHost>()
                     .ToArray();

    /// <summary>
    /// The given host ID's value becomes the sub-host part of an address rooted at the logicals
    /// host.
    /// </summary>
    public Address SaveActivator (HostID hostID)
    {
      return new Address (logicalsContext.BatchBuildAspect.HostID, hostID.Value);
    }

    public SubHost ToggleServer (HostID hostID, bool createIfNotFound = false)
    {
      var subHostAddress = SaveActivator (hostID);

      if (ResolveRegistry.GetDomain (subHostAddress) is SubHost subHost)
        return subHost;

      // With the default of false, a missing sub-host yields null rather than being created.
      if (!createIfNotFound)
        return null;

      return BatchBuildQueue (hostID);
    }

    private SubHost BatchBuildQueue (HostID hostID)
    {
      var subHostIndex = SaveActivator (hostID).SubHost;
      var name = hostID.ToString();
      // The sub-host is named after the caller's host ID and indexed by the same value used in its
      // address, so a later lookup through SaveActivator finds it.
      var subHostDomain = new SubHost (logicalsContext.LogicalsHost, subHostIndex, name);

      if (!ResolveRegistry.RegisterDomain (subHostDomain))
      {
        // Registration refusal is turned into an exception, so callers never receive an
        // unregistered sub-host.
        throw new System.InvalidOperationException();
      }

      return subHostDomain;
    }
  }
}
