/*
 * Checks a net table by running every registered domain validator against each host that is
 * neither the local host nor the logicals host. It logs and reports any failure.
 */
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Validation
{
  public class SnapshotValidator
  {
    private static readonly SeverityTraceSource s_logger = new SeverityTraceSource("SnapshotValidator", SourceLevels.Information);

    /// <summary>
    /// Both host IDs are read once, when the validator is constructed.
    /// </summary>
    private readonly HostID m_swtichingHostID = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;

    private readonly HostID m_logicalHostID = LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address.HostID;

    private readonly System.Collections.Generic.List<ISnapshotDomainValidator> m_domainValidators = new System.Collections.Generic.List<ISnapshotDomainValidator>();

    public bool RunValidation()
    {
      return RunValidation(NetManager.Instance.Table);
    }

    public bool RunValidation(Snapshot snapshot)
    {
      return RunValidation(snapshot.NetTable);
    }

    public bool RunValidation(NetTable netTable)
    {
      var validated = true;
      // Keeps going after a failing host, so every failure is logged, and returns false if any
      // host failed.
      foreach (var host in netTable.Hosts.Where(IsSwitchingHost))
      {
        if (!ValidateDomain(host))
          validated = false;
      }

      return validated;
    }

    public void RegisterDomainValidator(ISnapshotDomainValidator hostValidator)
    {
      lock (m_domainValidators)
      {
        m_domainValidators.Add(hostValidator);
      }
    }

    private bool ValidateDomain(Domain domain)
    {
      var host = domain as Host;
      if (host != null)
      {
        ISnapshotDomainValidator[] hostValidators;
        lock (m_domainValidators)
        {
          // A copy is taken under the lock so that validators can be registered while others run,
          // without calling them while the lock is held.
          hostValidators = m_domainValidators.ToArray();
        }
        foreach (var validator in hostValidators)
        {
          // The first validator that fails stops the checks for this host.
          if (validator.TryValidateDomain(host) == false)
          {
            s_logger.TraceEvent(TraceEventType.Error, 0, string.Format("{0} could not validate {1}.", validator.GetType(), host));
            return false;
          }
        }
      }

      // Domains that are not a Host pass without being checked.
      return true;
    }

    private bool IsSwitchingHost(Host h)
    {
      return !m_swtichingHostID.Equals(h.NetID.HostID) && !m_logicalHostID.Equals(h.NetID.HostID);
    }
  }
}
