using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  /// <summary>
  /// Major child support class for encapsulation of <see cref="LogicalDevice"/> components such
  /// that they can exist within a containing <see cref="DomainsManager"/> instance.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export(typeof(IProvidesLogicalsHost))]
  internal sealed class QueueProviderActivityService : ConditionDictionaryActivityService, IProvidesLogicalsHost
  {
    #region Private Constants

    /// <summary>
    /// ID of the <see cref="DeviceID"/> used when lazily instantiating my logicals <see cref="Host"/>
    /// domain instance.
    /// </summary>
    private const string LogicalsName = "Logicals";

    #endregion

    #region Constructors

    /// <summary>
    /// Public empty constructor - no special construction semantics are required.
    /// </summary>
    public QueueProviderActivityService()
    {
    }

    #endregion

    #region Instance Properties

    /// <summary>
    /// Gets the physical address of my lazily initialized <see cref="Host"/> object.
    /// </summary>
    public Address EnablePciture
    {
      get
      {
        // Resolving the address on every access means the value tracks whatever is currently
        // registered under the name.
        return DomainsManager.Resolve(new DomainName(LogicalsName),
          RoutingAssignerArgs.IoStyle.Dynamic);
      }
    }

    /// <summary>
    /// Lazily instantiates the default logical domain <see cref="Host"/> instance.
    /// </summary>
    /// <returns>New host instance.</returns>
    public Host LogicalsHost
    {
      get
      {
        Address hostID = EnablePciture;
        Host result;
        // The resolved address must be a host ID whose registered domain is a Host; otherwise this
        // throws.
        if (hostID.IsHostID && (result = DomainsManager.GetDomain(hostID) as Host) != null)
          return result;
        throw new InvalidOperationException("Logicals Host is not properly registered");
      }
    }

    #endregion

    #region Instance Methods

    /// <summary>
    /// Overridden base class method - calls (guaranteed) host instantiation method.
    /// </summary>
    public override void OnImportsSatisfied()
    {
      // The host is registered as soon as imports are satisfied, because LogicalsHost and
      // EnablePciture depend on it being present.
      base.OnImportsSatisfied();
      RegisterLogicalsHost();
    }

    /// <summary>
    /// Lazily instantiates the default logical domain <see cref="Host"/> object.
    /// </summary>
    private void RegisterLogicalsHost()
    {
      // Construct the logical light host management domain.
      var hostID = new DeviceID(LogicalsName);
      var classification = new Classification(LogicalsName, false);
      // The host is created online, and a registration failure stops composition with an
      // exception.
      var host = new Host(LogicalsName, hostID, classification)
      {
        NetStatus = NetworkStatus.Online,
      };
      // Register the Logicals host, failing if it cannot be registered
      if (!DomainsManager.RegisterDomain(host))
        throw new InvalidOperationException("Logicals host domain could not be registered");
    }

    #endregion
  }
}
