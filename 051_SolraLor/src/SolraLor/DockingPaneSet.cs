using System;
using System.Security.Cryptography;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace SolraLor
{
    /// <summary>
    /// Base for permission managers that hold no permissions and accept every change.
    /// </summary>
    internal abstract class DockingPaneSet : IManagesPermissions
    {
        /// <summary>
        /// Always a new empty array, so registered permissions are never listed.
        /// </summary>
        public Permission[] Permissions
        {
            get { return new Permission[] { }; }
        }

        /// <summary>
        /// Register, Deregister and Adjust report success without storing anything, so a later read
        /// shows no change and the permission events are not raised from here.
        /// </summary>
        public Result Register(Permission permission)
        {
            return Result.Success;
        }

        /// <summary>
        /// Only clearing all permissions, ownership and authentication are left to derived classes.
        /// </summary>
        public abstract Result DeregisterAll();

        public Result Deregister(Address appliesTo, Address domain)
        {
            return Result.Success;
        }
        public abstract Domain GetOwnerOf(Address address);

        public Result Adjust(Permission permission)
        {
            return Result.Success;
        }

        /// <summary>
        /// Every address pair gets Listener, regardless of any registered permission.
        /// </summary>
        public ControlLevel GetControlLevel(Address appliesTo, Address target)
        {
            return ControlLevel.Listener;
        }

        public abstract AuthenticatedAddress GetAuthenticatedAddress(Address addressToAuthenticateAgainst,
            Address addressToAuthenticate);

        public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionRegistered;

        public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionToBeDeregistered;

        public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionAdjusted;
    }
}
