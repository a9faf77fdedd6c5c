using System;
using System.Collections.Generic;
using System.Linq;
using SolraLor;

namespace PRIRORA.SolraLor.Permissions
{
	// It was deemed convenient and sufficient to use enumerable extensions instead of defining a PermissionDatabase class.
	public static class PermissionEnumerableExtensions
	{
		// Returns those permissions that are applying to the specified client.
		public static IEnumerable<Permission> ApplyingTo(this IEnumerable<Permission> permissions, Address appliesTo)
		{
			// The result is sorted by target domain, so anything chained after this call sees
			// domains in that order.
			return
				permissions
					.Where(permission => permission.AppliesTo.Equals(appliesTo))
					.OrderByDomain();
		}

		// Returns those permissions that target the specified domain.
		public static IEnumerable<Permission> TargetingDomain(this IEnumerable<Permission> permissions, Address domain)
		{
			return permissions.Where(permission => permission.Target.Equals(domain));
		}

		public static IEnumerable<Permission> WithPriority(this IEnumerable<Permission> permissions, Priority priority)
		{
			return permissions.Where(permission => permission.Priority == priority);
		}

		public static IEnumerable<Permission> WithOwnerLevel(this IEnumerable<Permission> permissions,
		                                                     OwnerLevel level)
		{
			return permissions.Where(permission => permission.OwnerLevel == level);
		}

		// Returns the specified permissions, ordered by domain of the permission target (sub-domains come last).
		public static IEnumerable<Permission> OrderByDomain(this IEnumerable<Permission> permissions)
		{
			return permissions.OrderBy(permission => permission.Target);
		}

		// Returns the exclusivity the specified domain experiences due to the specified permissions.
		// This function assumes there is only one domain with exclusive priority; this must be guaranteed by the database
		// manager.
		public static Exclusivity CheckExclusivityOfDomain(this IEnumerable<Permission> permissions, Address domain)
		{
			// When no permission has exclusive priority, the domain sees no exclusivity at all.
			var exclusivePermissions = permissions.WithPriority(Priority.Exclusive).ToArray();
			if (exclusivePermissions.Length == 0)
				return Exclusivity.None;
			// The first permission by domain order is taken as the winner. It is compared against
			// its AppliesTo, not its Target.
			var winner = exclusivePermissions.OrderByDomain().First();
			if (!domain.Equals(winner.AppliesTo))
				return Exclusivity.False;
			return Exclusivity.True;
		}

		// Returns those permissions whose target is the specified domain or any sub-domain of it, ordered by domain of the
		// permission target (sub-domains come last).
		public static IEnumerable<Permission> TargetingDomainsWithin(this IEnumerable<Permission> permissions,
		                                                             Address domain)
		{
			// EqualsOrNests is called on the target, so this matches targets equal to or nested
			// under the given domain.
			return permissions.Where(permission => permission.Target.EqualsOrNests(domain)).OrderByDomain();
		}

		// Returns the ownership level that the address has over the specified domain.
		public static OwnerLevel GetOwnerLevel(this IEnumerable<Permission> permissions, Address client, Address domain)
		{
			var clientPermissions = permissions.TargetingDomainsWithin(domain).ApplyingTo(client).ToArray();
			// The stored level is used only when exactly one permission matches. With none or
			// several, the client is treated as a guest.
			if (clientPermissions.Length == 1)
				return clientPermissions.First().OwnerLevel;
			return OwnerLevel.Guest;
		}

		// Returns the domain's synchronization priotiy with the client.
		public static Priority GetPriority(this IEnumerable<Permission> permissions, Address appliesTo, Address domain)
		{
			var clientPermissions = permissions.TargetingDomainsWithin(domain).ApplyingTo(appliesTo).ToArray();
			// With zero or several matching permissions, this falls back to Interruptible.
			if (clientPermissions.Length == 1)
				return clientPermissions.First().Priority;
			return Priority.Interruptible;
		}

		public static ControlLevel GetControlLevel(this IEnumerable<Permission> permissions, Address appliesTo,
		                                           Address domain)
		{
			var clientPermissions = permissions.TargetingDomainsWithin(domain).ApplyingTo(appliesTo).ToArray();
			// With zero or several matching permissions, this falls back to Listener.
			if (clientPermissions.Length == 1)
				return clientPermissions.First().ControlLevel;
			return ControlLevel.Listener;
		}
	}
}
