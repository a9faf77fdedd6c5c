/*
 * Keeps one-to-one affinities between registered domain addresses in a DomainMapping, and guards
 * access with a ReaderWriterLockSlim that the caller supplies, so other holders of the same lock
 * can share it. Register and Deregister take the write lock and call the NoLock variants, which go
 * straight to the mapping. Lookup and GetRegisteredPairs take the read lock. The mapping's Mapped
 * and Unmapped events are raised again as RegisteredAffinity and DeregisteredAffinity,
 * synchronously and while the write lock is still held.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	internal sealed class DomainAffinityRegistry : IRegistersAffinities
	{
		private readonly DomainMapping mapping;
		private readonly ReaderWriterLockSlim domainLock;

		public DomainAffinityRegistry(IContainsDomains domains, ReaderWriterLockSlim domainLock)
			: this(new DomainMapping(domains), domainLock) {}

		/// <summary>
		/// Starts from a copy of other's pairs, resolved against the given domains; the copied
		/// pairs raise no RegisteredAffinity.
		/// </summary>
		public DomainAffinityRegistry(IContainsDomains domains, ReaderWriterLockSlim domainLock,
			DomainAffinityRegistry other) : this(new DomainMapping(domains,
			other.mapping), domainLock) {}

		private DomainAffinityRegistry(DomainMapping mapping, ReaderWriterLockSlim domainLock) {
			this.domainLock = domainLock;
			this.mapping = mapping;
			this.mapping.Mapped += OnMapped;
			this.mapping.Unmapped += OnUnmapped;
		}

		bool IRegistersAffinities.Register(Address first, Address second) {
			domainLock.EnterWriteLock();
			try {
				return RegisterNoLock(first, second);
			} finally {
				domainLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// For callers that already hold domainLock for writing; a false result comes from the
		/// mapping's checks.
		/// </summary>
		internal bool RegisterNoLock(Address first, Address second) {
			return mapping.Map(first, second);
		}

		bool IRegistersAffinities.Deregister(Address address) {
			domainLock.EnterWriteLock();
			try {
				return DeregisterNoLock(address);
			} finally {
				domainLock.ExitWriteLock();
			}
		}

		internal bool DeregisterNoLock(Address address) {
			return mapping.Unmap(address);
		}

		/// <summary>
		/// Returns the partner from either end of a pair, or null for an unpaired address. The
		/// Address checks drop the fallback result, in which the mapping returns the queried
		/// address's own domain. For pair A to B, Lookup(A) finds B through the forward map.
		/// Lookup(B) drops B itself and finds A through the reverse map.
		/// </summary>
		public Domain Lookup(Address address) {
			domainLock.EnterReadLock();
			try {
				Domain domain = mapping.GetMapped(address);
				if (domain != null && domain.Address != address) {
					return domain;
				}

				domain = mapping.GetReverseMapped(address);
				if (domain != null && domain.Address != address) {
					return domain;
				}

				return null;
			} finally {
				domainLock.ExitReadLock();
			}
		}

		/// <summary>
		/// This copy is made under the shared read lock.
		/// </summary>
		public Dictionary<Address, Address> GetRegisteredPairs() {
			domainLock.EnterReadLock();
			try {
				return mapping.CopyMappings();
			} finally {
				domainLock.ExitReadLock();
			}
		}

		public event EventHandler<MappingEventArgs> RegisteredAffinity;
		private void OnRegisteredAffinity(MappingEventArgs e) {
			var registered = RegisteredAffinity;
			registered?.Invoke(this, e);
		}

		public event EventHandler<MappingEventArgs> DeregisteredAffinity;
		private void OnDeregisteredAffinity(MappingEventArgs e) {
			var deregistered = DeregisteredAffinity;
			deregistered?.Invoke(this, e);
		}

		private void OnMapped(object sender, MappingEventArgs e) {
			OnRegisteredAffinity(e);
		}

		private void OnUnmapped(object sender, MappingEventArgs e) {
			OnDeregisteredAffinity(e);
		}
	}
}
