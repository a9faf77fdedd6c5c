/*
 * Registers and adjusts two permissions for one device driver through the permissions manager of
 * the environment's NetManager service. One permission runs from the local host domain to the
 * device and the other from the device to itself. The host permission depends on
 * HostCanTransmitToDevice: owner, overriding and controller when the host can transmit, otherwise
 * guest, interruptible and listener. RegisterPermissions maps each registration result to success
 * or failure. RefreshPermissions adjusts the same two permissions instead of registering them.
 */
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace PRIRORA.IODevice
{
    public sealed class DevicePermissionsConfiguration : DeviceDriverPropertyManager
    {
        public DevicePermissionsConfiguration(DeviceDriverBase deviceDriver)
            : base(deviceDriver)
        {
        }

        #region Service Locators

        /// <summary>
        /// The NetManager service is fetched again on every call; nothing is cached in this class.
        /// </summary>
        private static PermissionsManager GetPermissionsManager(IEnvironment environment)
        {
            return environment.Services.Get<NetManager>().Permissions;
        }

        /// <summary>
        /// The host domain is the one found at an address built from the NetManager's local id; the
        /// as-cast yields null if that domain is not a Host.
        /// </summary>
        private static Host GetHostDomain(IEnvironment environment)
        {
            var netManager = environment.Services.Get<NetManager>();
            var localAddress = new Address(netManager.LocalId);
            return netManager.Domains.GetDomain(localAddress) as Host;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Trace output goes through the owning driver's trace source.
        /// </summary>
        private TraceSource Logger
        {
            get { return DeviceDriver.Trace; }
        }

        #endregion

        #region Permissions

        private Permission DeterminePermission(IEnvironment environment)
        {
            var softwareAddress = GetHostDomain(environment).Address;

            if (!HostCanTransmitToDevice)
                return new Permission(softwareAddress, DeviceAddress, OwnerLevel.Guest, Priority.Interruptible, ControlLevel.Listener);

            return new Permission(softwareAddress, DeviceAddress, OwnerLevel.Owner, Priority.Overriding, ControlLevel.Controller);
        }

        private Permission DetermineSelfToDevicePermission()
        {
            // The device gets controller level over itself, but only as guest with interruptible
            // priority.
            return new Permission(DeviceAddress, DeviceAddress, OwnerLevel.Guest, Priority.Interruptible, ControlLevel.Controller);
        }

        #endregion

        #region Registry

        public bool RegisterPermissions(IEnvironment environment)
        {
            // The && short-circuits: if the host permission fails to register, the self permission
            // is never attempted.
            return SetPermission(environment, DeterminePermission(environment))
                   && SetPermission(environment, DetermineSelfToDevicePermission());
        }

        /// <summary>
        /// Only a failed host permission makes this return false; a failed self permission is
        /// logged and the method still returns true.
        /// </summary>
        public bool RefreshPermissions(IEnvironment environment)
        {
            var pm = GetPermissionsManager(environment);
            var result = pm.Adjust(DeterminePermission(environment));
            if (result != Result.Success)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to adjust local host permission: {0}", result);
                return false;
            }

            result = pm.Adjust(DetermineSelfToDevicePermission());
            if (result != Result.Success)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to adjust self permission: {0}", result);
            }

            return true;
        }

        private bool SetPermission(IEnvironment environment, Permission permission)
        {
            var result = GetPermissionsManager(environment).Register(permission);
            // An existing permission and a new one both count as registered; unregistered
            // domains and an existing owner report false.
            switch (result)
            {
                case Result.AppliesToNotRegistered:
                case Result.DomainNotRegistered:
                    DeviceDriver.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to register permission for {0}: {1}", DeviceDriver, result);
                    return false;
                case Result.DuplicatePermission:
                    DeviceDriver.Trace.TraceEvent(TraceEventType.Information, 0, "Permission already registered for {0}: {1}", DeviceDriver, result);
                    return true;
                // Ownership conflicts return false without logging here, unlike the unregistered
                // cases above.
                case Result.ExistingOwner:
                case Result.ExistingExclusiveOwner:
                    return false;
                case Result.Success:
                    return true;
                default:
                    // Any result not listed throws instead of counting as a failure.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
