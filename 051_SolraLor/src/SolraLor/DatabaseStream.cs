namespace SolraLor {
  using System;
  using System.Threading;

  using PRIRORA.SolraLor;
  using PRIRORA.SolraLor.Domains;

  /// <summary>
  /// Manages the <see cref="Domain"/>s of a <see cref="Node"/>.
  /// </summary>
  internal sealed class DatabaseStream : IRegistersAffinities {
    /// <summary>
    /// The underlying implementation.
    /// </summary>
    private readonly AssistantService _implementation;

    /// <summary>
    /// Used to synchronize access to the <see cref="DatabaseStream"/>.
    /// </summary>
    private readonly ReaderWriterLockSlim _lock;

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    /// <param name="loader">References a *new instance* of an <strong>indentical <see cref="ActionLoader"/>.</strong><p>Must be a new instance and not have been passed to another <see cref="DatabaseStream"/>.</p></param>
    /// <param name="syncLock">The lock used to protect objects from simultaneous access.</param>
    public DatabaseStream(ActionLoader loader, ReaderWriterLockSlim syncLock) : this(new AssistantService(loader), syncLock) {
    }

    /// <summary>
    /// Builds a new stream over a new AssistantService made from the other stream's implementation,
    /// so that this instance subscribes to its own service's events.
    /// </summary>
    public DatabaseStream(DatabaseStream other, ReaderWriterLockSlim syncLock) : this(new AssistantService(other._implementation), syncLock) {
    }

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    /// <param name="implementation">The actual implementation to use in this DomainManager.</param>
    /// <param name="syncLock">The lock used to protect objects from simultaneous access.</param>
    private DatabaseStream(AssistantService implementation, ReaderWriterLockSlim syncLock) {
      // We already have a reference to objects here that provide some services:
      this._lock = syncLock;
      this._implementation = implementation;

      // The handlers are attached before construction ends, so every registration or removal made
      // through this instance is forwarded to its own events.
      this._implementation.pathCache += ImplementedAffinity_Registered;
      this._implementation.uriCache += ImplementedAffinity_Deregistered;
    }

    #region ImplementDomain_IDomainsRelationships
    /// <summary>
    /// The write lock is held for the whole registration, and the registered event fires inside
    /// that lock. A handler that takes this lock again on the same thread will throw, because the
    /// lock does not allow recursion.
    /// </summary>
    bool IRegistersAffinities.Register(Address address, Address alias) {
      // Syncronize
      this._lock.EnterWriteLock();
      try {
        // The internal UncheckAction takes no lock itself; a caller that uses it directly must
        // already hold the write lock.
        return UncheckAction(address, alias);
      } finally {
        // Synchronize
        this._lock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Registers an affinity between two addresses.
    /// </summary>
    /// <param name="address">The address of the current node.</param>
    /// <param name="alias">The alias to use when refering to the current node.</param>
    /// <returns>TRUE if the affinity was created.</returns>
    internal bool UncheckAction(Address address, Address alias) {
      return this._implementation.UncheckRegistry(address, alias);
    } // END method Register

    /// <summary>
    /// This is the same write-locked pattern as Register. Deregistration events are also raised
    /// while the lock is held.
    /// </summary>
    bool IRegistersAffinities.Deregister(Address address) {
      // Syncronize
      _lock.EnterWriteLock();
      try {
        // ExitXmlFile takes no lock itself; a direct caller must already hold the write lock.
        return ExitXmlFile(address);
      } finally {
        // Synchronize
        _lock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Removes the specified affinity.
    /// </summary>
    /// <param name="address">The affinity to deregister.</param>
    /// <returns>TRUE if an existing affinity was deregistered.</returns>
    internal bool ExitXmlFile(Address address) {
      return this._implementation.SortVector(address);
    } // END method Deregisted

    /// <summary>
    /// Resolves <see cref="Address"/>s to their local alias.
    /// </summary>
    /// <param name="address">The address to lookup.</param>
    /// <returns>Returns the local <see cref="Domain"/>; null, if no such <see cref="Domain"/> was found.</returns>
    public Domain Lookup(Address address) {
      // A read lock is enough here because Lookup only queries the implementation and never
      // changes it.
      _lock.EnterReadLock();
      try {
        // The first lookup is tried before the second, so its result wins whenever it qualifies.
        var thing = _implementation.SaveStub(address);
        // A result is returned only when it differs from the queried address. A lookup that
        // resolves an address to itself counts as no alias found.
        if (thing != null && thing.Address != address)
          return thing;

        // The second lookup is used only when the first finds nothing or finds only the queried
        // address itself.
        thing = _implementation.ReplaceToolbar(address);
        if (thing != null && thing.Address != address)
          return thing;

        // Null means neither lookup produced an address different from the one requested.
        return null;
      } finally {
        _lock.ExitReadLock();
      }
    } // END method Lookup
    #endregion

    #region RegistersAffinitiesMgmt
    /// <summary>
    /// Raised when an affinity is registered.
    /// </summary>
    public event EventHandler<MappingEventArgs> RegisteredAffinity;
    
    /// <summary>
    /// Signals when an affinity is registered.
    /// </summary>
    /// <param name="args">Data about the change in DomainManager state.</param>
    private void OnRegisteredAffinity(MappingEventArgs args) {

      // Typical language-required .NET event handler.
      var handle = RegisteredAffinity;
      // The handler is copied to a local first, so a subscriber removed on another thread between
      // the null check and the call cannot cause a NullReferenceException.
      if (handle != null)
        handle(this, args);
    } // END method ChangedState

    /// <summary>
    /// Raised when an affinity is deregistered.
    /// </summary>
    public event EventHandler<MappingEventArgs> DeregisteredAffinity;

    /// <summary>
    /// Sends a deregistered message (signals) from a
    /// child node to the parent node.
    /// </summary>
    /// <param name="args">Data about the change in DomainManager state</param>
    private void OnDeregisteredAffinity(MappingEventArgs args) {
      // Typical language-required .NET event handler.
      var handle = DeregisteredAffinity;
      // The delegate is read once into a local variable, so the null check and the call always use
      // the same delegate.
      if (handle != null) {
        // necessary because we already send a registered message upwards, so we have to cancel it.
        handle(this, args);
      } // END if
    } // END method ChangedState
    #endregion

    #region Event_Handlers_that_provide_the_magic
    /// <summary>
    /// Handles registration of affinities.
    /// </summary>
    /// <param name="sender">Unused.</param>
    /// <param name="args">Data about the registration.</param>
    private void ImplementedAffinity_Registered(object sender, MappingEventArgs args) {
      // The service's registration event is raised again with the same arguments, but with this
      // stream as the sender.
      OnRegisteredAffinity(args);
    } // END method ImplementedAffinity_Registered

    /// <summary>
    /// Handles deregistration of affinities.
    /// </summary>
    /// <param name="sender">Unused.</param>
    /// <param name="args">Data about the deregistration.</param>
    private void ImplementedAffinity_Deregistered(object sender, MappingEventArgs args) {
      // The service's deregistration event is raised again with the same arguments, but with this
      // stream as the sender.
      OnDeregisteredAffinity(args);
    } // END method ImplementedAffinity_Deregistered
    #endregion
  } // END class DistributedDomainManager
} // END namespace SolraLor
