/*
 * Abstract IManagesPermissions base: subclasses supply owner lookup, address authentication, bulk
 * deregistration and the registration events. The permission operations written here accept every
 * call without storing anything.
 */
using System;
using Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal abstract class StoreConverter : IManagesPermissions
    {
        public abstract Result DeregisterAll();

        public abstract Domain GetOwnerOf(Address address);

        public abstract AuthenticatedAddress GetAuthenticatedAddress(Address addressToAuthenticateAgainst, Address addressToAuthenticate);

        /// <summary>
        /// Returns a new empty array on each read, because Register and Adjust keep nothing.
        /// </summary>
        public Permission[] Permissions { get { return new Permission[0]; } }

        /// <summary>
        /// Reports Result.Success without keeping the permission, so Permissions is still empty
        /// afterwards.
        /// </summary>
        public Result Register(Permission permission)
        {
            return Result.Success;
        }

        public Result Deregister(Address appliesTo, Address domain)
        {
            return Result.Success;
        }

        public Result Adjust(Permission permission)
        {
            return Result.Success;
        }

        /// <summary>
        /// Every address pair gets ControlLevel.Listener, whatever was passed to Register or
        /// Adjust.
        /// </summary>
        public ControlLevel GetControlLevel(Address appliesTo, Address target)
        {
            return ControlLevel.Listener;
        }

        public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionRegistered;

        public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionToBeDeregistered;

        public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionAdjusted;
    }
}
