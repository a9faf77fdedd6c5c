/*
 * Provides the BUILD and DESTROY console commands for logical devices in a LogicalDevicesRegistry.
 * BUILD resolves a comma-separated list of domain names and groups the resolved domains that carry
 * signals into ordered address sets, one set for each kind of carried signal. It then registers a
 * LogicalDevice made from those sets. DESTROY looks a device up by name and deregisters it by its
 * address.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.CmdInterp;
using System;
using System.Linq;

namespace SolraLor
{
  internal sealed class ConditionLayout
  {
    private const string NameArg = "name";
    private const string DomainNamesArg = "domainNames";
    private readonly LogicalDevicesRegistry m_logicals;
    private readonly DomainsManager m_domains;
    internal ConditionLayout(LogicalDevicesRegistry logicals, DomainsManager domains)
    {
      m_logicals = logicals;
      m_domains = domains;
    }

    public CmdBase FreeAssembly
    {
      get
      {
        return new Cmd("BUILD", "Builds a logical device as specified.",
          Build,
          new Argument[] { 
            new MandatoryArgument(NameArg,
            "Name of the new logical device."),
            new MandatoryArgument(DomainNamesArg,
            "Full domain names of components to be added to the logical, in order and comma separated.")
          });
      }
    }

    /// <summary>
    /// Missing name or domain-list arguments end the command quietly; any exception later in the
    /// process is caught and its message printed.
    /// </summary>
    private void Build(UserArgumentValues args)
    {
      try
      {
        string name;
        if (!args.GetValueForArgument(NameArg, out name))
          return;
        string rawPaths;
        if (!args.GetValueForArgument(DomainNamesArg, out rawPaths))
          return;
        // Domains that do not implement ICarriesSignals are dropped. The rest are grouped by their
        // CarriedSignals value, and within each group they are numbered from 0 in list order. For
        // example, if A and C share a signal kind and B does not, the result is two sets, {0:A,
        // 1:C} and {0:B}.
        var addressSets = rawPaths.ResolveDomains(m_domains)
          .Where(domain => domain is ICarriesSignals)
          .GroupBy(domain => ((ICarriesSignals)domain).CarriedSignals)
          .Select(group => group
            .Select((domain, i) => new VectorSite<Domain, UInt16>(domain, (UInt16)i)))
          .Select(sites => sites.ToDictionary(site => (UInt16)site.index, site => site.domain))
          .Select(map => new OrderedAddressSet(map))
          .ToArray();
        // An empty result means no resolved domain carries signals, and a device with no address
        // sets is never created.
        if (addressSets.Length == 0)
        {
          Console.WriteLine("No suitable domains resolved from " + rawPaths + ".");
          return;
        }

        var value = new LogicalDevice(name, addressSets);
        // A non-null return from the registry counts as success; null means the device was not
        // registered.
        if (m_logicals.RegisterLogicalDevice(value) != null)
        {
          Console.WriteLine("Registered new logical device " + name + ".");
        }
        else
        {
          Console.WriteLine("Failed to register new logical device " + name + ".");
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("Error running command: " + ex.Message);
      }
    }
  }

  internal sealed class StubHelper
  {
    private const string NameArg = "name";
    private readonly LogicalDevicesRegistry m_logicals;
    internal StubHelper(LogicalDevicesRegistry logicals)
    {
      m_logicals = logicals;
    }

    public CmdBase CmdSet
    {
      get
      {
        return new Cmd("DESTROY", "Destroys a logical device identified by name",
          Destroy,
          new Argument[] { 
            new MandatoryArgument(NameArg,
            "Name of the logical device to be destroyed.")
          });
      }
    }

    /// <summary>
    /// The lookup uses exact string equality on Name, so when several devices share a name, only
    /// the first one enumerated is destroyed.
    /// </summary>
    private void Destroy(UserArgumentValues args)
    {
      string name;
      if (!args.GetValueForArgument(NameArg, out name))
        return;
      var device = m_logicals.AllLogicalDeviceDomains
        .FirstOrDefault(slot => slot.Name == name);
      if (device == null)
      {
        Console.WriteLine("Failed to find logical device with name " + name + ".");
        return;
      }
      // Deregistration is keyed by the device's address, not its name, which is why the name is
      // first looked up to find the matching entry.
      if (m_logicals.DeregisterLogicalDevice(device.Address))
      {
        Console.WriteLine("Destroyed logical device " + name + ".");
      }
      else
      {
        Console.WriteLine("Failed to destroy known logical device " + name + ".");
      }
    }
  }
}
