using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{


    public static class DanteDeviceDriverExtensions
    {
        /// <summary>
        ///     Gets the IP addresses for this device's Dante network interfaces as strings.
        /// </summary>
        /// <remarks>
        ///     We will round up a string for each Network ID set up on the device.
        ///     <para>
        ///         If the device is online the string will contain the remote interface's IP address,
        ///         otherwise it will be empty.
        ///     </para>
        /// </remarks>
        public static List<string> GetIpAddressStrings(this DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "danteDeviceDriver != null");

            // Offline devices still get one entry per connection, but every entry is empty, so the
            // list length still matches the configured networks.
            Func<DeviceConnection, string> getIpAddressString = danteDeviceDriver.IsOnline
                ? (Func<DeviceConnection, string>)GetIpAddressString
                : connection => string.Empty;

            // Connections whose remote MAC is PhysicalAddress.None yield null and are dropped
            // here, so this list can be shorter than the MAC list for the same device.
            return danteDeviceDriver.NetworkConnections
                .Select(networkConnection => networkConnection.Value)
                .Select(getIpAddressString)
                .WhereNotNull()
                .ToList();
        }

        /// <summary>
        ///     Conjures up the string to be displayed in the device ip address combobox choices.
        /// </summary>
        /// <param name="connection"> The device connection that this IP address string corresponds to.</param>
        private static string GetIpAddressString(DeviceConnection connection)
        {
            // A missing connection, or one whose interface status has not come yet, keeps its slot
            // as an empty string rather than being removed.
            if (connection?.RemoteInterfaceStatus == null)
            {
                return string.Empty;
            }

            NetworkInterfaceStatus remoteInterfaceStatus = connection.RemoteInterfaceStatus;

            // No known remote MAC means the interface does not exist on the device, so null asks
            // the caller to drop it entirely.
            if (remoteInterfaceStatus.MacAddress.Equals(PhysicalAddress.None))
            {
                return null;
            }

            // A known interface that is down keeps its slot but shows no address.
            if (!remoteInterfaceStatus.IsUp)
            {
                return string.Empty;
            }

            return remoteInterfaceStatus.IpAddress.ToString();
        }

        /// <summary>
        ///     Returns all the MAC address strings of the provided device.
        /// </summary>
        public static List<string> GetMacAddressStrings(this DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "danteDeviceDriver != null");

            // Unlike the IP list, nothing is filtered, so there is always one entry per
            // connection, in the same order.
            return danteDeviceDriver.NetworkConnections
                .Select(networkConnection => networkConnection.Value)
                .Select(GetMacAddressString)
                .ToList();
        }

        /// <summary>
        ///     Returns the MAC address string of the provided device connection.
        /// </summary>
        private static string GetMacAddressString(DeviceConnection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            NetworkInterfaceStatus remoteInterfaceStatus = connection.RemoteInterfaceStatus;

            // A down interface shows empty text even when its MAC address is known.
            return !remoteInterfaceStatus.IsUp ? string.Empty : remoteInterfaceStatus.MacAddress.ToString();
        }
    }
}
