using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  /// <summary>
  /// Import/export component role providing support for specifying what components
  /// should be registered as a result of a commissioning operation.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class ViewConverterActivityService : ConditionDictionaryActivityService
  {
    #region Constructors

    /// <summary>
    /// Public constructor - parameterless for purposes of MEF instantiation.
    /// </summary>
    public ViewConverterActivityService()
		{
		}

    #endregion

    #region Instance Methods

    /// <summary>
    /// Provides the components to be registered as a result of the 
    /// <see cref="LogicalDevice"/> commissioning process given the containingIo
    /// and commissioning index address map.
    /// </summary>
    /// <param name="containingIo">
    /// <see cref="Io"/> domain object into which commissioned components will be
    /// registered.
    /// </param>
    /// <param name="commissioningMap">Index mapped commissioning address map.</param>
    /// <returns>
    /// <see cref="Dictionary{key,value}"/> map mapping component <see cref="Domain"/> 
    /// (value) by the appropriate <see cref="Component"/> object (key) implementation
    /// resulting from the commissioning process or null for requests that fail.
    /// </returns>
    public Dictionary<Domain, Component> IncreaseAction(Io containingIo, Dictionary<ushort, Address> commissioningMap)
    {
      // Keying by resolved domain means two addresses that resolve to the same domain make
      // ToDictionary throw, and a null domain throws as well; nothing is registered in either
      // case.
      var assignments =
        commissioningMap.Select(pair => Tuple.Create(pair.Key, DomainsManager.GetDomain(pair.Value)))
          .ToDictionary(entry => entry.Item2, entry => CreateStub(containingIo, entry));
      // Domains are registered for all components before any is deployed, so a registration
      // failure throws before any component is deployed.
      RegisterComponentDomains(assignments.Values);
      // Deployment runs only after registration has succeeded for every component.
      DeployComponents(assignments);
      return assignments;
    }

    #endregion

    #region Component Registration/Logistics

    /// <summary>
    /// Creates a stub <see cref="Component"/> object from the resulting
    /// map from <see cref="LogicalDevice"/> addresses to component
    /// behavior interfaces.
    /// </summary>
    /// <param name="containingIo"><see cref="Io"/> into which 
    /// <see cref="Slot"/> will be added.</param>
    /// <param name="commissionedEntry">Index mapped <see cref="DomainBehavior"/> entry.</param>
    /// <returns>Default <see cref="Component"/> object.</returns>
    private static Component CreateStub(Io containingIo, Tuple<ushort, Domain> commissionedEntry)
    {
      // Get out the index and actual domain
      var index = commissionedEntry.Item1;
      // The domain must implement both ICarriesSignals and ISumsSignals; otherwise the casts below
      // throw InvalidCastException.
      var domain = commissionedEntry.Item2;
      // Component name is simply the one-based index.
      var name = (index + 1).ToString(CultureInfo.InvariantCulture);
      // Set up the carried signals to match the signals carried from the domain instance.
      Signals arrangement = ((ICarriesSignals)domain).CarriedSignals;
      uint summingCount = ((ISumsSignals)domain).SummingCount;
      // The new component takes its signal arrangement and summing count from the commissioned
      // domain.
      return new Component(containingIo, index, name, arrangement, summingCount); // Create default component
    }

    /// <summary>
    /// Registers the collection of component Domain objects specified with the
    /// associated <see cref="DomainsManager"/>.
    /// </summary>
    /// <param name="componentInfo"><see cref="IEnumerable{T}"/> collection of
    /// components whose Domains are to be registered.</param>
    /// <remarks>
    /// This is somewhat inefficient in that we need to be sure to do this BEFORE
    /// actually actually registering because it's all or nothing - preserves
    /// atomicity on registration though.
    /// </remarks>
    private void RegisterComponentDomains(IEnumerable<Component> componentInfo)
    {
      // First register all children atomically (not fool proof though because another client could
      // still innoculate between the time when we have verified none of this clients
      // addresses to be registered and the actual registration
      var failed = DomainsManager.Register(componentInfo.ToArray<Domain>()).ToArray();
      // Any failure throws and reports the failed domains, space-separated; the domains that did
      // succeed stay registered here.
      if (failed.Length > 0) // If any failed to register we have a problem
        throw new InvalidOperationException("Failed to register component domains: " +
                                            failed.AsString(false, true, " "));
    }

    /// <summary>
    /// Deploys the docking window specified such that its contents are displayed in the proper tab window.
    /// </summary>
    /// <param name="commissioningInfo">
    /// <see cref="IEnumerable{T}"/> collection of key/value pairs providing the 
    /// <see cref="Component"/> implementation (value) to be docked within the
    /// <see cref="DockWindow"/> specified by the associated key.
    /// </param>
    private void DeployComponents(Dictionary<Domain, Component> commissioningInfo)
    {
      foreach (var kvp in commissioningInfo)
      {
        // Pull out the specific component and its domain
        var component = kvp.Value;
        var domain = kvp.Key;
        // Each component is applied to the domain it was keyed by, with false passed as the second
        // argument.
        component.SortPluginAndClonePane(domain, false);
      }
    }

    #endregion
  }

  /// <summary>
  /// Minimal base class for role objects requiring a reference to the
  /// <see cref="DomainsManager"/> instance, the materialization container.
  /// </summary>
  internal abstract class ConditionDictionaryActivityService : IPartImportsSatisfiedNotification
  {
    #region Private Data Members

    /// <summary>
    /// Reference to container within which I operate.
    /// </summary>
    private DomainsManager domainsManager;

    #endregion

    #region Public MEF Properties

    /// <summary>
    /// Sets the containing materialization container instance.
    /// </summary>
    [Import]
    protected DomainsManager DomainsManager
    {
      // This is null until MEF satisfies the import, so derived members must not be used before
      // composition completes.
      get { return domainsManager; }
      set { domainsManager = value; }
    }

    #endregion

    #region IPartImportsSatisfiedNotification Implementation

    /// <summary>
    /// Virtual base class definition does nothing.
    /// </summary>
    public virtual void OnImportsSatisfied()
    {
    }

    #endregion
  }
}
