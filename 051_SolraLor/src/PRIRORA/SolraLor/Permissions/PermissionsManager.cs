/*
 * Keeps a permission database and guards its changes with the net table's registration lock.
 * Register checks a permission against the domains manager and the existing permissions before
 * adding it. Deregister, Adjust and DeregisterAll remove or replace entries and notify listeners.
 * Queries such as GetOwnerOf, GetControlLevel and GetAuthenticatedAddress read from the database.
 * When a domain is about to be deregistered, its permissions are dropped through the
 * DomainsManager event hooked up in the constructor.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Permissions
{
	public sealed class PermissionsManager
	{
		internal static readonly SeverityTraceSource traceSource =
			NetManager.s_traceSource;

		internal PermissionsManager()
		{
			DomainsManager.DomainToBeDeregistered += OnDomainToBeDeregistered;
		}

		private object RegistrationLock
		{
			get { return CoreComponentsImporter.NetTableProvider.RegistrationLock; }
		}

		private Domains.DomainsManager DomainsManager
		{
			get { return CoreComponentsImporter.DomainsManager; }
		}

		internal void RegisterSelfOwnership(Address address)
		{
			// An address that owns itself with overriding priority and full control. It goes
			// through Register, so an unregistered domain yields AppliesToNotRegistered, and the
			// result is discarded.
			var permission = new Permission(address, address, OwnerLevel.Owner, Priority.Overriding, ControlLevel.Controller);
			Register(permission);
		}

		internal global::SolraLor.PermissionCollection PermissionDatabase
		{
			get { return permissionDatabase; }
		}

		public Permission[] Permissions
		{
			get { return PermissionDatabase.DeepClones().ToArray(); }
		}

		public Result Register(Permission permission)
		{
			PriroraAssert.Assert(permission != null);
			PriroraAssert.Assert(!permission.Target.IsFullyMasked);

			lock (RegistrationLock)
			{
				// The checks run in this order and the first failure wins: both domains are
				// registered, the target has no exclusive permission yet, there is no single
				// existing owner when an owner is added, and there is no permission for the same
				// pair.
				if (DomainsManager.GetDomain(permission.AppliesTo) == null)
					return Result.AppliesToNotRegistered;
				if (DomainsManager.GetDomain(permission.Target) == null)
					return Result.DomainNotRegistered;
				if (PermissionDatabase
					    .TargetingDomain(permission.Target)
					    .WithPriority(Priority.Exclusive)
					    .Any())
					return Result.ExistingExclusiveOwner;
				if (permission.OwnerLevel == OwnerLevel.Owner && GetOwnerOf(permission.Target) != null)
					return Result.ExistingOwner;
				if (!PermissionDatabase.Add(permission))
					return Result.DuplicatePermission;
			}

			return Result.Success;
		}

		public Result Deregister(Address appliesTo, Address domain)
		{
			PriroraAssert.Assert(!domain.IsFullyMasked);

			var permissionsToDeregister = PermissionDatabase
				.ApplyingTo(appliesTo)
				.TargetingDomain(domain)
				.ToArray();
			PriroraAssert.Assert(permissionsToDeregister.Length <= 1, "Duplicate permissions detected; database is corrupt");
			if (permissionsToDeregister.Length == 0)
				return Result.NoSuchPermission;
			var permissionToDeregister = permissionsToDeregister[0];
			// Listeners get a clone before removal, while the entry is still in the database; both
			// the lookup and this event happen outside RegistrationLock.
			this.RaiseEvent(PermissionToBeDeregistered,
			                new RegistrationEventArgs<Permission>((Permission) permissionToDeregister.DeepClone()));
			lock (RegistrationLock)
				return PermissionDatabase.Remove(permissionToDeregister)
					? Result.Success
					: Result.DuplicatePermission;
		}

		public Result Adjust(Permission permission)
		{
			PriroraAssert.Assert(permission != null);

			lock (RegistrationLock)
			{
				var currentPermissions =
					PermissionDatabase.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).ToArray();
				if (currentPermissions.Length == 0)
					return Result.NoSuchPermission;

				var currentPermission = currentPermissions[0];
				// Identical levels count as no change, so nothing is replaced and no event is
				// raised.
				if(
					currentPermission.OwnerLevel == permission.OwnerLevel
					&& currentPermission.Priority == permission.Priority
					&& currentPermission.ControlLevel == permission.ControlLevel)
				{
					return Result.DuplicatePermission;
				}
				PermissionDatabase.Remove(currentPermission);
				PermissionDatabase.Add(permission);
			}

			// Raised after the lock is released, with the caller's instance; the database stores
			// its own DeepClone of it.
			this.RaiseEvent(PermissionAdjusted,
			                new RegistrationEventArgs<Permission>(permission));
			return Result.Success;
		}

		public Result DeregisterAll()
		{
			foreach (var permission in PermissionDatabase.ToArray())
			{
				this.RaiseEvent(PermissionToBeDeregistered,
				                new RegistrationEventArgs<Permission>((Permission) permission.DeepClone()));
			}

			lock (RegistrationLock)
				return PermissionDatabase.Clear() ? Result.Success : Result.DuplicatePermission;
		}

		public Domains.Domain GetOwnerOf(Address address)
		{
			var ownerPermissions = PermissionDatabase
				.TargetingDomain(address)
				.WithOwnerLevel(OwnerLevel.Owner)
				.ToArray();
			// Zero owners and more than one owner both yield null.
			if (ownerPermissions.Length != 1)
				return null;

			return DomainsManager.GetDomain(ownerPermissions[0].AppliesTo);
		}

		public ControlLevel GetControlLevel(Address appliesTo, Address target)
		{
			PriroraAssert.Assert(!appliesTo.IsFullyMasked);
			PriroraAssert.Assert(!target.IsFullyMasked);
			return PermissionDatabase.GetControlLevel(appliesTo, target);
		}

		public AuthenticatedAddress GetAuthenticatedAddress(Address addressToAuthenticateAgainst,
		                                                    Address addressToAuthenticate)
		{
			var original = DomainsManager.Redirector.GetOriginalDomain(addressToAuthenticate);
			if (original == null)
				return null;
			var authenticateAgainst = DomainsManager.Redirector.GetOriginalDomain(addressToAuthenticateAgainst);
			if (authenticateAgainst == null)
				return null;
			var controlLevel = GetControlLevel(original.Address, authenticateAgainst.Address);
			// A target domain with any parameters counts as locked. For example, ParameterCount 2
			// with Controller level gives true for both flags, while ParameterCount 0 gives false
			// for both whatever the level.
			var isLocked = authenticateAgainst.ParameterCount > 0;
			return new AuthenticatedAddress(
				addressToAuthenticateAgainst,
				controlLevel,
				isLocked,
				isLocked && controlLevel == ControlLevel.Controller);
		}

		public event EventHandler<RegistrationEventArgs<Permission>> PermissionToBeDeregistered;
		public event EventHandler<RegistrationEventArgs<Permission>> PermissionAdjusted;

		private void RaiseEvent<TArgs>(EventHandler<TArgs> handler, TArgs args) where TArgs : EventArgs
		{
			PriroraAssert.Assert(args != null);
			if (handler != null)
				handler(this, args);
		}

		private void OnDomainToBeDeregistered(object sender, RegistrationEventArgs<Address> e)
		{
			var domain = e.Item;
			// Takes a snapshot of the matches first so that removal does not alter the sequence
			// being iterated. A permission is dropped when its AppliesTo or its Target satisfies
			// domain.EqualsOrNests.
			foreach (
				var permission in
					PermissionDatabase
						.Where(item => domain.EqualsOrNests(item.AppliesTo) || domain.EqualsOrNests(item.Target))
						.ToArray())
			{
				traceSource.TraceEvent(TraceEventType.Verbose, 0, "De-registering permission \"{0}\"", permission);
				PermissionDatabase.Remove(permission);
			}
		}

		private readonly global::SolraLor.PermissionCollection permissionDatabase = new global::SolraLor.PermissionCollection();
	}
}
