/*
 * Helpers that find devices among Device.GetAllValidDevices by name or by DeviceId, and that read
 * a device's DeviceId without throwing when a link is missing.
 */
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Browsing
{
    public static class DeviceExtensions
    {
        public static DeviceId SafelyGetDeviceId(this Device device)
        {
            // Returns null if the device, its instance id, or that id's device id is null.
            return device?.DanteInstanceId?.DanteDeviceId;
        }

        public static Device GetDevice(this string deviceName)
        {
            PriroraAssert.Assert(deviceName != null);
            // The name match is exact and case-sensitive; the first matching device wins, and null
            // comes back if none matches.
            return Device.GetAllValidDevices().FirstOrDefault(device => deviceName.Equals(device.Name));
        }

        public static Device GetDevice(this DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);
            return Device.GetAllValidDevices()
                .FirstOrDefault(device => deviceId.Equals(device.SafelyGetDeviceId()));
        }

        /// <summary>
        /// Returns null when no valid device has this id.
        /// </summary>
        public static string ResolveIdToName(this DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);
            var device = GetDevice(deviceId);

            if (device != null)
            {
                return device.Name;
            }

            return null;
        }
    }
}
