/*
 * Declares permission management: registering, adjusting and removing permissions, each returning
 * a Result, plus ownership, control-level and authentication queries and events for registration
 * changes.
 */
namespace PRIRORA.SolraLor.Permissions {
	using System;
	using Domains;

	public interface IManagesPermissions {
		Permission[] Permissions { get; }
		
		
		Result Register(Permission permission);
		/// <summary>
		/// Removal takes the address a permission applies to and a domain address, not a Permission
		/// object.
		/// </summary>
		Result Deregister(Address appliesTo, Address domain);
		Result Adjust(Permission permission);
		Result DeregisterAll();
		
		
		Domain GetOwnerOf(Address address);
		ControlLevel GetControlLevel(Address appliesTo, Address target);
		AuthenticatedAddress GetAuthenticatedAddress(Address addressToAuthenticateAgainst, Address addressToAuthenticate);
		event EventHandler<RegistrationEventArgs<Permission>> PermissionRegistered;
		event EventHandler<RegistrationEventArgs<Permission>> PermissionToBeDeregistered;
		event EventHandler<RegistrationEventArgs<Permission>> PermissionAdjusted;
	}
}
