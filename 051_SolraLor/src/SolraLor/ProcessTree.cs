/*
 * Maintains a table of source-to-translated address mappings and guards it with a reader/writer
 * lock that callers supply and may share. The interface methods take the write lock around
 * registering and deregistering, and lookups and snapshots take the read lock. Additions and
 * removals that the underlying table reports are raised again as RegisteredAffinity and
 * DeregisteredAffinity, with this object as sender. A table can also be built over a parent
 * table's address space.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
  internal sealed class ProcessTree : IRegistersAffinities
  {
    private readonly ReferenceTable             addressSpace;
    private readonly ReaderWriterLockSlim       accessLock;

    public ProcessTree (ComponentHelper domainTypes, ReaderWriterLockSlim accessLock)
      : this (new ReferenceTable (domainTypes), accessLock)
    {
    }

    /// <summary>
    /// The new table is built over the parent's address space, so the parent must be fully
    /// constructed first.
    /// </summary>
    public ProcessTree (ComponentHelper domainTypes,
                        ReaderWriterLockSlim accessLock,
                        ProcessTree parentTable)
      : this (new ReferenceTable (domainTypes, parentTable.addressSpace), accessLock)
    {
    }

    private ProcessTree (ReferenceTable addressSpace, ReaderWriterLockSlim accessLock)
    {
      this.accessLock   = accessLock;
      this.addressSpace = addressSpace;

      // Subscribing here forwards the table's change notifications for the lifetime of this
      // object.
      this.addressSpace.filterHeader += OnAddedAssociation;
      this.addressSpace.previousUri += OnRemovedAssociation;
    }

    bool IRegistersAffinities.Register (Address source, Address translatedO)
    {
      accessLock.EnterWriteLock();

      try
      {
        // The lock is released in finally, so a throwing registration cannot leave the write lock
        // held.
        return RegisterMapping (source, translatedO);
      }
      finally
      {
        accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// This method and UnregisterMapping take no lock themselves; only their interface counterparts
    /// wrap them in the write lock.
    /// </summary>
    internal bool RegisterMapping (Address source, Address translatedO)
    {
      return addressSpace.ResolveRegistry (source, translatedO);
    }

    bool IRegistersAffinities.Deregister (Address source)
    {
      accessLock.EnterWriteLock();

      try
      {
        return UnregisterMapping (source);
      }
      finally
      {
        accessLock.ExitWriteLock();
      }
    }

    internal bool UnregisterMapping (Address source)
    {
      return addressSpace.CopyLine (source);
    }

    public Domain Lookup (Address address)
    {
      accessLock.EnterReadLock();

      try
      {
        // Two resolution steps are tried in order. A domain whose own address equals the queried
        // address counts as no match and the next step is tried.
        var domain = addressSpace.CloneProject (address);

        if (domain != null && domain.Address != address)
          return domain;

        domain = addressSpace.BatchBuildAspect (address);

        if (domain != null && domain.Address != address)
          return domain;

        // Null means neither step produced a domain at a different address.
        return null;
      }
      finally
      {
        accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Reads under the read lock.
    /// </summary>
    public Dictionary<Address, Address> GetRegisteredPairs()
    {
      accessLock.EnterReadLock();

      try
      {
        return addressSpace.SaveMemory();
      }
      finally
      {
        accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Raised synchronously from within the table's change, which can happen while a caller holds
    /// the write lock.
    /// </summary>
    public event EventHandler<MappingEventArgs> RegisteredAffinity;

    private void OnAddedAssociation (MappingEventArgs eventArgs)
    {
      RegisteredAffinity?.Invoke (this, eventArgs);
    }

    public event EventHandler<MappingEventArgs> DeregisteredAffinity;

    private void OnRemovedAssociation (MappingEventArgs eventArgs)
    {
      DeregisteredAffinity?.Invoke (this, eventArgs);
    }

    /// <summary>
    /// These two overloads adapt the sender-based handler signature to the single-argument raisers
    /// above.
    /// </summary>
    private void OnAddedAssociation(object sender, MappingEventArgs eventArgs)
    {
      OnAddedAssociation(eventArgs);
    }

    private void OnRemovedAssociation(object sender, MappingEventArgs eventArgs)
    {
      OnRemovedAssociation(eventArgs);
    }
  }
}
