using System;
using System.Linq;
using System.Threading;


using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;


namespace SolraLor
{
	/// <summary>
	/// This maps domains to domains based on their addresses. It maintains
	/// one way mappings for that purpose.
	/// </summary>
	internal sealed class DomainAffinityMapper : IRegistersAffinities
	{
		/// <summary>
		/// Shared with DomainMap only through its events; every read and write of it below happens
		/// under readerWriterLock.
		/// </summary>
		private readonly DomainMap map;
		/// <summary>
		/// Supplied by the caller, so several mappers or redirectors can share one lock and exclude
		/// each other.
		/// </summary>
		private readonly ReaderWriterLockSlim readerWriterLock;

		/// <summary>
		/// Creates a new mapper that uses the specified domains as registry.
		/// </summary>
		public DomainAffinityMapper(MemoryContextConditionSet domains, ReaderWriterLockSlim readerWriterLock) : this(new DomainMap(domains), readerWriterLock) { }

		/// <summary>
		/// Creates a new mapper that uses the specified domains as registry and
		/// uses the specified mapper as backup registry. (Reserved for internal
		/// use only.)
		/// </summary>
		public DomainAffinityMapper(MemoryContextConditionSet domains, ReaderWriterLockSlim readerWriterLock, DomainAffinityMapper backup) : this(new DomainMap(domains, backup.map), readerWriterLock)
		{}

		/// <summary>
		/// Creates a new mapper that uses the specified parent to maintain
		/// the mappings. (Reserved for internal use only.)
		/// </summary>
		private DomainAffinityMapper(DomainMap map, ReaderWriterLockSlim readerWriterLock)
		{
			this.readerWriterLock = readerWriterLock;
			this.map = map;
			// Subscribed once for the mapper's lifetime and never removed; the map's events are
			// re-raised as this mapper's events.
			this.map.Mapped += HandleMapped;
			this.map.Unmapped += HandleUnmapped;
		}

		// interface

		/// <summary>
		/// This synchronized wrapper for ResolveMapping, registers the mapping of
		/// two domains and is thread-safe.
		/// </summary>
		bool IRegistersAffinities.Register(Address source, Address target)
		{
			// The write lock is held while Map runs, so RegisteredAffinity handlers also run
			// inside it and must not take this lock again.
			this.readerWriterLock.EnterWriteLock();
			try
			{
				return ResolveMapping(source, target);
			}
			finally
			{
				this.readerWriterLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Registers a mapping between two domains and returns whether the
		/// registration was successfull.
		/// </summary>
		internal bool ResolveMapping(Address source, Address target)
		{
			// Takes no lock; callers must already hold the write lock.
			return this.map.Map(source, target);
		}

		/// <summary>
		/// This synchronized wrapper for DeconfigureMapping, unregisters the mapping
		/// of one domain and is thread-safe.
		/// </summary>
		bool IRegistersAffinities.Deregister(Address address)
		{
			readerWriterLock.EnterWriteLock();
			try
			{
				return DeconfigureMapping(address);
			}
			finally
			{
				readerWriterLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Unregisters a mapping of the specified domain.
		/// </summary>
		internal bool DeconfigureMapping(Address address)
		{
			return this.map.Unmap(address);
		}

		/// <summary>
		/// Tries to map the specified domain using the underlying registry and
		/// falls back to the specified registry if it could not be mapped there.
		/// </summary>
		public Domain Lookup(Address address)
		{
			readerWriterLock.EnterReadLock();
			try
			{
				// MapDomain returns the domain of the address itself when it has no mapping, so an
				// equal address means "not mapped as source".
				Domain domain = map.MapDomain(address);

				if (domain != null && domain.Address != address)
				{
					return domain;
				}

				// Checked second, so when an address has a forward mapping that result wins over
				// any reverse one.
				domain = this.map.ReverseMapDomain(address);

				if (domain != null && domain.Address != address)
				{
					return domain;
				}

				// Null both for unknown addresses and for registered domains without an affinity.
				return null;
			}
			finally
			{
				readerWriterLock.ExitReadLock();
			}
		}

		// events

		/// <summary>
		/// An event that occurs after a new affinity of two domains had been registered.
		/// </summary>
		public event EventHandler<MappingEventArgs> RegisteredAffinity;
		private void OnRegisteredAffinity(MappingEventArgs args)
		{
			EventHandler<MappingEventArgs> handler = this.RegisteredAffinity;
			handler?.Invoke(this, args);
		}

		/// <summary>
		/// An event that occurs after the registered affinity of two domains
		/// had been deregistered.
		/// </summary>
		public event EventHandler<MappingEventArgs> DeregisteredAffinity;
		private void OnDeregisteredAffinity(MappingEventArgs args)
		{
			EventHandler<MappingEventArgs> handler = this.DeregisteredAffinity;
			handler?.Invoke(this, args);
		}

		// event handlers
		private void HandleMapped(object sender, MappingEventArgs args)
		{
			OnRegisteredAffinity(args);
		}

		private void HandleUnmapped(object sender, MappingEventArgs args)
		{
			OnDeregisteredAffinity(args);
		}
	}
}
