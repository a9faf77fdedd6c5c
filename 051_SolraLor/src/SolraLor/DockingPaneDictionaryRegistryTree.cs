using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
namespace SolraLor
{
	/// <summary>
	/// Represents a bidirectional dictionary of addresses of parent domains and the domains contained
	/// in those parent domain.
	/// </summary>
	internal sealed class DockingPaneDictionaryRegistryTree
	{
		/// <summary>
		/// The trace source used for tracing.
		/// </summary>
		internal static readonly SeverityTraceSource trace = Domain.filterHandle;

		/// <summary>
		/// The underlying domain registry.
		/// </summary>
		private readonly ServerSerializerRegistryTree registry;

		/// <summary>
		/// The underlying one-to-one parent-child address mapping.
		/// </summary>
		private readonly Dictionary<Address, Address> childToParent;

		/// <summary>
		/// Reverse dictionary allowing efficient lookup from parent to child.
		/// </summary>
		private readonly Dictionary<Address, Address> parentToChild;

		/// <summary>
		/// Creates a new dictionary of parent-child domain relations.
		/// </summary>
		/// <param name="registry">The underlying domain registry.</param>
		public DockingPaneDictionaryRegistryTree(ServerSerializerRegistryTree registry)
		{
			// Both maps start empty; every accepted mapping adds one entry to each, so they always
			// hold the same pairs in opposite directions.
			this.registry = registry;
			childToParent = new Dictionary<Address, Address>();
			parentToChild = new Dictionary<Address, Address>();
		}

		/// <summary>
		/// Creates a new dictionary of parent-child domain relations as a copy of an existing one.
		/// </summary>
		/// <param name="original">The original dictionary of domain relations.</param>
		public DockingPaneDictionaryRegistryTree(DockingPaneDictionaryRegistryTree original)
		{
			registry = original.registry;
			// The maps are copied, so later mappings or removals on either instance do not affect
			// the other; the registry itself is shared.
			childToParent = new Dictionary<Address, Address>(original.childToParent);
			parentToChild = new Dictionary<Address, Address>(original.parentToChild);
		}

		/// <summary>
		/// Creates a new dictionary of parent-child domain relations as a copy of an existing one
		/// with the underlying domain registry replaced by another one.
		/// </summary>
		/// <param name="registry">The new underlying domain registry.</param>
		/// <param name="original">The original dictionary of domain relations.</param>
		public DockingPaneDictionaryRegistryTree(ServerSerializerRegistryTree registry, DockingPaneDictionaryRegistryTree original)
		{
			this.registry = registry;
			// Only the mappings carry over, and lookups on the copy resolve them against the new
			// registry, which may not contain every mapped address.
			this.childToParent = new Dictionary<Address, Address>(original.childToParent);
			parentToChild = new Dictionary<Address, Address>(original.parentToChild);
		}

		/// <summary>
		/// Gets a copy of underlying parent-child address mapping
		/// </summary>
		public Dictionary<Address, Address> SplitStore
		{
			// Callers get a snapshot and cannot alter the mapping through it.
			get { return new Dictionary<Address, Address>(childToParent); }
		}

		/// <summary>
		/// Maps a child domain to a parent domain.
		/// </summary>
		/// <param name="child">The address of the child domain.</param>
		/// <param name="parent">The address of the parent domain</param>
		/// <remarks>
		/// If the mapping is complied with the constraints of itself and the underlying domain registry,
		/// the mapping is accepted and the dictionary is modified.
		/// Otherwise the call has no effect.
		/// </remarks>
		public bool DisconnectDialog(Address child, Address parent)
		{
			trace.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", child, parent);
			var childDomain = registry.Get(child);
			if (childDomain == null)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", child, parent, child);
				return false;
			}
			var parentDomain = registry.Get(parent);
			if (parentDomain == null)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", child, parent, parent);
				return false;
			}

			// An address may take part in at most one pair, on either side, so a child may not
			// already be a child or a parent.
			if (this.childToParent.ContainsKey(child) || parentToChild.ContainsKey(child))
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", child, parent, child);
				return false;
			}

			// The same one-pair rule applies to the parent; together these checks keep both maps
			// one-to-one.
			if (this.childToParent.ContainsKey(parent) || parentToChild.ContainsKey(parent))
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", childDomain, parentDomain, parentDomain);
				return false;
			}

			trace.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", childDomain, parentDomain);
			// Both directions are written together so the reverse lookup never disagrees with the
			// forward one.
			this.childToParent[child] = parent;
			parentToChild[parent] = child;
			// Listeners are told only after both maps are updated, so a handler that reads the
			// mapping sees the new pair.
			OnMappingAccepted(new MappingEventArgs(childDomain, parentDomain));

			return true;
		}

		/// <summary>
		/// Maps each key of a given dictionary as a child domain to its value as parent domain.
		/// </summary>
		/// <param name="mappings">The child and parent addresses to map.</param>
		/// <returns>The child addresses whose mapping was rejected.</returns>
		public List<Address> SortForm(Dictionary<Address, Address> mappings)
		{
			// Entries are tried one at a time in the dictionary's enumeration order, and earlier
			// successes can cause later entries to be rejected. For example, mapping A to B and
			// then C to B accepts the first and returns only C. An empty dictionary maps nothing
			// and returns an empty list.
			return mappings.Select(WrapWithKey).Select(WrapWithValue).Where(FailsToMap).Select(GetMappedAddress).ToList();
		}

		/// <summary>
		/// Gets the registered parent domain of a domain.
		/// </summary>
		/// <param name="address">The address of the domain whose parent to get.</param>
		/// <returns>The registered parent domain of the registered child domain with the given address, if any. Otherwise the domain itself.</returns>
		public Domain LoadWindow(Address address)
		{
			// An unmapped address falls back to its own domain, and the result is null when the
			// registry does not hold it.
			if (!childToParent.ContainsKey(address))
				return registry.Get(address);

			return registry.Get(childToParent[address]);
		}

		/// <summary>
		/// Gets the registered child domain of a domain.
		/// </summary>
		/// <param name="address">The address of the domain whose child to get.</param>
		/// <returns>The registered child domain of the registered parent domain with the given address, if any. Otherwise the domain itself.</returns>
		public Domain QuoteSymbol(Address address)
		{
			// As with the child lookup, this falls back to the address's own domain when no
			// mapping exists.
			if (!parentToChild.ContainsKey(address))
				return registry.Get(address);
			return registry.Get(parentToChild[address]);
		}

		/// <summary>
		/// Removes every mapping whose child or parent address equals or is nested in a given address.
		/// </summary>
		/// <param name="address">The address whose mappings to remove.</param>
		/// <returns>True, if any mapping was removed.</returns>
		public bool RebuildImage(Address address)
		{
			var removed = false;
			// Matching keys are copied to an array first, because Unmap removes entries from the
			// dictionary being searched.
			var children = childToParent.Keys.Where(address.EqualsOrNests).ToArray();
			foreach (var child in children)
			{
				var parent = childToParent[child];

				Unmap(child, parent);
				removed = true;
			}
			// A second pass catches pairs where only the parent lies under the address; pairs
			// already removed in the first pass are gone from this map and are not visited again.
			var parents = parentToChild.Keys.Where(address.EqualsOrNests).ToArray();
			foreach (var parent in parents)
			{
				var child = parentToChild[parent];

				Unmap(child, parent);
				removed = true;
			}
			return removed;
		}

		/// <summary>
		/// Removes the mapping of a child domain to its parent domain.
		/// </summary>
		/// <param name="child">The address of the child domain.</param>
		/// <param name="parent">The address of the parent domain</param>
		private void Unmap(Address child, Address parent)
		{
			trace.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", child, parent);
			// Entries are removed before the registry lookups, so the pair is unmapped even when
			// neither domain can still be found.
			this.childToParent.Remove(child);
			parentToChild.Remove(parent);

			var childDomain = registry.Get(child);
			var parentDomain = registry.Get(parent);
			// The removal event is raised only while both domains are still registered, so
			// listeners may not hear about pairs whose domain was released first.
			if (childDomain != null && parentDomain != null)
			{
				OnMappingRemoved(new MappingEventArgs(childDomain, parentDomain));
			}
		}

		/// <summary>
		/// Raised when a new mapping is accepted.
		/// </summary>
		public event EventHandler<MappingEventArgs> userDataID;
		/// <summary>
		/// Raised while the mapping method is still running; callers such as the locked wrapper
		/// still hold their lock during the handler.
		/// </summary>
		private void OnMappingAccepted(MappingEventArgs e)
		{
			userDataID?.Invoke(this, e);
		}

		/// <summary>
		/// Raised when a mapping is removed.
		/// </summary>
		public event EventHandler<MappingEventArgs> categoryID;
		private void OnMappingRemoved(MappingEventArgs e)
		{
			categoryID?.Invoke(this, e);
		}

		/// <summary>
		/// The method is compiled out of non-debug builds, so calls to it cost nothing in release.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void CheckInvariant()
		{
			foreach (var entry in childToParent)
			{
			}
		}

		/// <summary>
		/// Wraps a dictionary entry together with its key.
		/// </summary>
		/// <param name="entry">The dictionary entry.</param>
		/// <returns>The created wrapper.</returns>
		private static DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address> WrapWithKey(KeyValuePair<Address, Address> entry){ return new DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address>(entry, entry.Key); }
		/// <summary>
		/// Wraps a wrapped dictionary entry together with its value.
		/// </summary>
		/// <param name="item">The wrapped dictionary entry.</param>
		/// <returns>The created wrapper.</returns>
		private static NodeResolverRegistryTree<DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address>, Address> WrapWithValue(DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address> item){ return new NodeResolverRegistryTree<DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address>, Address>(item, item.pair.Value); }
		/// <summary>
		/// Tries to map the child address of an entry to its parent address.
		/// </summary>
		/// <param name="item">The candidate item.</param>
		/// <returns>True, if the mapping was rejected.</returns>
		private bool FailsToMap(NodeResolverRegistryTree<DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address>, Address> item){ return !DisconnectDialog(item.i().mappedAddress, item.reverseMappedAddress); }
		/// <summary>
		/// Gets the child address of an entry.
		/// </summary>
		/// <param name="item">The candidate item.</param>
		/// <returns>The child address of the entry.</returns>
		private static Address GetMappedAddress(NodeResolverRegistryTree<DriveCollectionRegistryTree<KeyValuePair<Address, Address>, Address>, Address> item){ return item.i().mappedAddress; }
	}
}
