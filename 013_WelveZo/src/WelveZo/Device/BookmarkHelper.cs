namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;

  using PRIRORA.WelveZo;
  using PRIRORA.WelveZo.Device;
  using PRIRORA.WelveZo.Implementation;
  using PRIRORA.WelveZo.Implementation.Messaging;
  using PRIRORA.UtilsLib;

  using DeviceId = DanteFacade.DeviceId;
  using Version = PRIRORA.WelveZo.Version;

  /// <summary>
  /// Caches the components of a device by their identifier.
  /// </summary>
  internal sealed class BookmarkHelper : PathLayout, ILooksUpComponents
  {
    #region Fields

    /// <summary>
    /// The device instance which owns this component cache.
    /// </summary>
    private OutlineOptions device;

    /// <summary>
    /// The device contract negotiator.
    /// </summary>
    private INegotiatesCommsContract contractNegotiator;

    /// <summary>
    /// Store the contract version which the device has been validated against.
    /// </summary>
    private Nullable<Version> validatedDeviceContractVersion;

    /// <summary>
    /// A dictionary of a map with all the components.
    /// </summary>
    private readonly Dictionary<ComponentId, IxsaRioComponent> componentsById =
        new Dictionary<ComponentId, IxsaRioComponent>();

    #endregion

    #region Constructors
    /// <summary>
    /// Initialises a new instance of the <see cref="BookmarkHelper" /> class.
    /// </summary>
    /// <param name="device">
    /// The device.
    /// </param>
    /// <param name="contractNegotiator">
    /// The device contract negotiator.
    /// </param>
    public BookmarkHelper(OutlineOptions device, INegotiatesCommsContract contractNegotiator)
    {
      PriroraAssert.Assert(device != null);
      PriroraAssert.Assert(contractNegotiator != null);

      this.device = device;
      this.contractNegotiator = contractNegotiator;

      // This subscription is removed on dispose; otherwise the negotiator would keep the cache
      // alive.
      this.contractNegotiator.AgreementStatusChanged += this.OnAgreementStatusChanged;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether the cache has been composed.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the cache holds any components.
    /// </returns>
    public Boolean IsComposed
    {
      get
      {
        lock (this.componentsById)
        {
          // Composed simply means the cache is not empty, so composing with an empty dictionary
          // leaves the cache uncomposed and allows another compose later.
          return this.componentsById.Count != 0;
        }
      }
    }

    /// <summary>
    /// Gets the components by id.
    /// </summary>
    /// <returns>
    /// A snapshot of the components by id at the time.
    /// </returns>
    /// <remarks>
    /// The component cache has two components (if it is not composed yet): static components and dynamic components.
    /// Only static components exist at first, and they are added when a device is created. Dynamic components are received
    /// from the device later and are added after the compose command has been issued on the cache.
    /// </remarks>
    public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
    {
      get
      {
        lock (this.componentsById)
        {
          // A copy is returned so callers can enumerate it without holding the lock and without
          // being affected by later changes to the cache.
          return new Dictionary<ComponentId, IxsaRioComponent>(this.componentsById);
        }
      }
    }

    /// <summary>
    /// Gets the contract version (only if we know what version) that the device
    /// has been validated against.
    /// </summary>
    public Nullable<Version> ValidatedDeviceContractVersion
    {
      get
      {
        return this.validatedDeviceContractVersion;
      }

      private set
      {
        this.validatedDeviceContractVersion = value;
      }
    }
    #endregion

    #region ILooksUpComponents implementation

    /// <summary>
    /// Looks for and returns a component by its id.
    /// </summary>
    /// <param name="componentId">
    /// The component Id.
    /// </param>
    /// <returns>
    /// The component, or <c>null</c> if it does not exist.
    /// </returns>
    public IxsaRioComponent GetComponent(ComponentId componentId)
    {
      lock (this.componentsById)
      {
        // Returns null for an unknown id. FormatWindow relies on this to skip states for unknown
        // components.
        return this.componentsById.TryGetValueOrDefault(componentId);
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Composes the ark component cache with a collection of components, this method is expected
    /// to be called only once.
    /// </summary>
    /// <param name="components">
    /// The components that will comprise the cache after this operation.
    /// It is assumed that no components in this collection exist in any other component Ark
    /// component cache.
    /// </param>
    public void ClosePackage(Dictionary<ComponentId, IxsaRioComponent> components)
    {
      PriroraAssert.Assert(components != null);
      PriroraAssert.Assert(PriroraAssert.ForAll(components, keyValue => keyValue.Value != null));

      // The check is made before the lock is taken, so two concurrent calls could both pass it;
      // callers must keep composition to a single call.
      if (this.IsComposed)
      {
        throw new InvalidOperationException("Composition has already taken place.");
      }

      lock (this.componentsById)
      {
        foreach (var idComponentPair in components)
        {
          var deviceComponent = idComponentPair.Value;

          this.componentsById[idComponentPair.Key] = deviceComponent;

          // Each component is attached to the owning device while the lock is held, before
          // validation runs.
          deviceComponent.RemoveBuilder(this.device);
        }

        // Mark all components validated.
        this.ValidateComponents();
      }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Disposes all components, and removes them from the cache.
    /// </summary>
    private void DisposeComponents()
    {
      lock (this.componentsById)
      {
        foreach (var channelComponent in this.componentsById.Values)
        {
          channelComponent.Dispose();
        }

        this.componentsById.Clear();
      }
    }

    /// <summary>
    /// Marks all components validated.
    /// </summary>
    private void ValidateComponents()
    {
      if (this.contractNegotiator.AgreementStatus != AgreementStatus.Agreed)
      {
        // Until the contract is agreed, the components keep their current IsContractuallyValid
        // values and the validated contract version is left unchanged.
        return;
      }

      // The agreed contract drives the validation result for each component.
      var contractToUse = this.contractNegotiator.Contract;
      PriroraAssert.Assert(contractToUse != null);

      this.ValidatedDeviceContractVersion = contractToUse.DeviceContractVersion;

      // Group the components by their validity against the agreed contract version
      // and mark each component accordingly.
      lock (this.componentsById)
      {
        var validatedGroups = from component in this.componentsById.Values
                              group component by
                                   component.VersionedActionHistory.ResolveVersion(contractToUse.DeviceContractVersion) ?? true
                                   into groupedByValidity
                              select groupedByValidity;

        foreach (var validatedGroup in validatedGroups)
        {
          var validated = validatedGroup.Key;

          foreach (IxsaRioComponent component in validatedGroup)
          {
            component.IsContractuallyValid = validated;
          }
        }
      }
    }

    /// <summary>
    /// Updates the components state in the cache.
    /// </summary>
    /// <param name="stateData">
    /// The state data.
    /// </param>
    /// <param name="isBulkStatus">
    /// The flag passed on to each component along with its state.
    /// </param>
    public void FormatWindow(ParameterStateCollection[] stateData, Boolean isBulkStatus)
    {
      PriroraAssert.Assert(stateData != null);

      // State data may contain invalid components that we can ignore.
      // They are already taken out when we are receiving component ids from the device.
      var options = StoreProvider.UncheckGroup(stateData)
                                        .Select(this.ToComponentState)
                                        .ToList();

      // Make sure the thread affinity for the effected components is set to the current thread.
      var threadId = Thread.CurrentThread.ManagedThreadId;

      // Every affected component is bound to the current thread before any state is applied, so
      // changes in one component that depend on another are attributed to this thread.
      foreach (var component in options.Select(pair => pair.Key).WhereNotNull())
      {
        component.SetReceivedStateDependencyThread(threadId);
      }

      // Make sure the component invokes external callbacks.
      foreach (var state in options)
      {
        var component = state.Key;

        if (component == null)
        {
          // Invalid component will simply be ignored.
          continue;
        }

        component.ReplaceTemplate(state.Value, isBulkStatus);
        // The binding is cleared straight after each component's update. The final loop clears the
        // bindings again so none is left behind if the middle loop stops early.
        component.SetReceivedStateDependencyThread(null);
      }

      foreach (var component in options.Select(pair => pair.Key).WhereNotNull())
      {
        component.SetReceivedStateDependencyThread(null);
      }
    }

    /// <summary>
    /// Updates the cache of contractually validated components.
    /// </summary>
    /// <param name="sender">
    /// The event sender.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void OnAgreementStatusChanged(Object sender, EventArgs e)
    {
      // This runs on the negotiator's thread and takes the cache lock itself, so it is safe to
      // call alongside compose.
      this.ValidateComponents();
    }

    #endregion

    #region IDisposable Members

    protected override void CheckAddin(Boolean disposing)
    {
      try
      {
        if (disposing)
        {
          // The components are disposed and cleared before the negotiator is detached. A
          // validation event arriving in between sees an empty cache.
          this.DisposeComponents();

          this.device = null;

          // The unsubscribe happens before the field is set to null; in the reverse order it would
          // throw.
          this.contractNegotiator.AgreementStatusChanged -= this.OnAgreementStatusChanged;
          this.contractNegotiator = null;
        }
      }
      finally
      {
        base.CheckAddin(disposing);
      }
    }
    #endregion

    /// <summary>
    /// Creates a KeyValuePair object from a state with a componentId and a new one with a component
    /// and a state. The id is used as a key to look up a component.
    /// </summary>
    /// <param name="state">
    /// The current state being visited.
    /// </param>
    /// <returns>
    /// A state object with a component instead of a component Id.
    /// </returns>
    private KeyValuePair<IxsaRioComponent, ParameterData> ToComponentState(KeyValuePair<ComponentId, ParameterData> state)
    {
      return new KeyValuePair<IxsaRioComponent, ParameterData>(this.GetComponent(state.Key), state.Value);
    }
  }
}
