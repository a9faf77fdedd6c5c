namespace SolraLor {
   using System;

   using Utils;

   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.SolraLor.Permissions;

   /// <summary>
   /// A Permission Management unit that holds no permissions
   /// </summary>
   internal abstract class ConfigConverter : IManagesPermissions {

      /// <summary>
      /// Protected constructor
      /// </summary>
      protected ConfigConverter() {
      }

      /// <summary>
      /// Gets the permissions
      /// </summary>
      public Permission[] Permissions {
         get {
            // A new empty array on each read; nothing is ever held here.
            return new Permission[] { };
         }
      }

      /// <summary>
      /// The event fired when a permission is registered
      /// </summary>
      public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionRegistered;

      /// <summary>
      /// The event fired when a permission is to be deregistered
      /// </summary>
      public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionToBeDeregistered;

      /// <summary>
      /// The event fired when a permission has been adjusted
      /// </summary>
      public abstract event EventHandler<RegistrationEventArgs<Permission>> PermissionAdjusted;

      /// <summary>
      /// Registers a permission; nothing is stored
      /// </summary>
      /// <param name="permission">The Permission</param>
      /// <returns>Result.Success</returns>
      public Result Register(Permission permission) {
         // Reports success without storing anything and without raising PermissionRegistered, so a
         // later read still shows no permissions.
         return Result.Success;
      }

      /// <summary>
      /// Deregisters a permission; nothing is stored
      /// </summary>
      /// <param name="appliesTo">The address the Permission resides in</param>
      /// <param name="domain">The domain that is registered via appliesTo</param>
      /// <returns>Result.Success</returns>
      public Result Deregister(Address appliesTo, Address domain) {
         // Succeeds even when no such permission exists, and raises no event.
         return Result.Success;
      }

      /// <summary>
      /// Clear all of the permissions
      /// </summary>
      /// <returns>The result</returns>
      public abstract Result DeregisterAll();

      /// <summary>
      /// Adjusts a Permission; nothing is stored
      /// </summary>
      /// <param name="permission">The Permission to update</param>
      /// <returns>Result.Success</returns>
      public Result Adjust(Permission permission) {
         // Reports success without storing anything; PermissionAdjusted is not raised.
         return Result.Success;
      }

      public abstract Domain GetOwnerOf(Address address);

      public ControlLevel GetControlLevel(Address appliesTo, Address target) {
         // Every pair of addresses gets Listener, whatever permissions were registered.
         return ControlLevel.Listener;
      }

      public abstract AuthenticatedAddress GetAuthenticatedAddress(Address addressToAuthenticateAgainst, Address addressToAuthenticate);
   }
}
