namespace WelveZo.Device
{
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  using PRIRORA.WelveZo.Device;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Synchronises the components whose state is not yet synchronised.
  /// </summary>
  internal sealed class MenuItemContext : PathLayout, ISynchronises
  {
    /// <summary>
    /// The device controller.
    /// </summary>
    private ILooksUpComponents componentLookup;

    /// <summary>
    /// The device settings state buffer.
    /// This is a buffer of device settings state changes which have not been reported to ark yet.
    /// </summary>
    private IBuffersTxComponentStates stateBuffer;

    /// <summary>
    /// Initialises a new instance of the <see cref="MenuItemContext" /> class.
    /// </summary>
    /// <param name="componentLookup">
    /// The devices controller.
    /// </param>
    /// <param name="stateBuffer">
    /// The devices settings state buffer.
    /// </param>
    internal MenuItemContext(ILooksUpComponents componentLookup, IBuffersTxComponentStates stateBuffer)
    {
      this.componentLookup = componentLookup;
      this.stateBuffer = stateBuffer;
    }

    /// <summary>
    /// Gets the collection of components that are not yet synchronised.
    /// </summary>
    /// <returns>
    /// A sequence of <see cref="IxsaRioComponent" />.
    /// </returns>
    private IEnumerable<IxsaRioComponent> UnsynchronisedComponents
    {
      get
      {
        // The array is materialised here so that every read of this property sees one fixed
        // snapshot of the cached components, even if the cache changes while the caller iterates.
        return this.componentLookup.ComponentsById.Values
            .Where(component => !component.StateIsSynchronised)
            .ToArray();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the wrapper device is synchronised.
    /// </summary>
    public bool IsSynchronised
    {
      get
      {
        // True when every cached component reports its state as synchronised, including when the
        // cache is empty.
        return !UnsynchronisedComponents.Any();
      }
    }

    /// <summary>
    /// Synchronises the wrapper component, so that its state is reported.
    /// </summary>
    /// <returns>
    /// <c>true</c> if components were synchronised, <c>false</c> if the device was already synchronised.
    /// </returns>
    public bool Synchronise()
    {
      // The snapshot is taken once, so the count check and the synchronisation below work on the
      // same set of components.
      var unsynchronised = this.UnsynchronisedComponents.ToArray();

      if (unsynchronised.Length == 0)
      {
        // Nothing is buffered or traced when every component is already synchronised.
        return false;
      }

      this.SynchroniseComponents(unsynchronised);

      return true;
    }

    /// <summary>
    /// Synchronises the state of the given components while the state buffer is buffering.
    /// </summary>
    /// <param name="components">
    /// The components which need synchronising.
    /// </param>
    private void SynchroniseComponents(IxsaRioComponent[] components)
    {
      EditOptions(TraceEventType.Verbose, "Synchronising {0} unsynchronised components.", components.Length);

      // Buffering is started with this instance as the key and stopped with the same key, so the
      // state changes made by every SynchroniseState call are held together rather than being
      // released one by one.
      this.stateBuffer.StartBuffering(this);
      try
      {
        foreach (IxsaRioComponent inactiveComponent in components)
        {
          inactiveComponent.SynchroniseState();
        }
      }
      finally
      {
        // The stop runs in the finally block so buffering is always ended, even when a component
        // throws part way through the loop; the result of the stop is discarded.
        _ = this.stateBuffer.StopBuffering(this);
      }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="MenuItemContext" /> instance and its components
    ///             and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void CheckAddin(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // The references are dropped only on an explicit dispose; after this, Synchronise and
          // IsSynchronised would dereference null.
          this.componentLookup = null;
          this.stateBuffer = null;
        }
      }
      finally
      {
        // The base release runs in the finally block so the tracing context is cleared even if the
        // code above throws.
        base.CheckAddin(disposing);
      }
    }
  }
}
