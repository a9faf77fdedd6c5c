using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Helper methods for working with device classification.
    /// </summary>
    static class OutlineOptions
    {
        /// <summary>
        /// Return a dictionary of Classification/Type for the specified collection of device driver factories.
        /// </summary>
        /// <param name="deviceDriverFactories">The collection of device driver factories.</param>
        /// <returns>
        /// A dictionary of Classification/Type that contains an entry for each specified device driver factory.
        /// </returns>
        public static Dictionary<Classification, Type> ConnectConfig(
            this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");

            // ToDictionary throws on duplicate classifications, so each factory must have a
            // distinct DeviceClassification.
            return deviceDriverFactories.ToDictionary(deviceDriverFactory => deviceDriverFactory.DeviceClassification,
                deviceDriverFactory => deviceDriverFactory.DeviceType);
        }

        /// <summary>
        /// Return device driver factories that are compatible with <paramref name="browsedDeviceProperties"/>.
        /// </summary>
        /// <param name="deviceDriverFactories">Device driver factories to check for compatibility with <paramref name="browsedDeviceProperties"/>.</param>
        /// <param name="browsedDeviceProperties">The browsed device, for which to determine compatibility.</param>
        /// <returns>
        /// A list of device driver factories from <paramref name="deviceDriverFactories"/> that are compatible with
        /// the specified browsed device properties.
        /// </returns>
        public static DeviceDriverFactory[] JoinPlugin(this IEnumerable<DeviceDriverFactory> deviceDriverFactories,
            BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            return deviceDriverFactories.Where(deviceDriverFactory =>
            {
                // Factories whose classification is not a Dante classification are never
                // compatible and are left out.
                var classification = deviceDriverFactory.DeviceClassification as DanteDeviceClassification;
                return classification != null && classification.CheckBrowsedDevice(browsedDeviceProperties);
            }).ToArray();
        }

        /// <summary>
        /// Return a selection of the most generic device driver type in
        /// <paramref name="deviceDriverFactories"/>.
        /// </summary>
        /// <param name="deviceDriverFactories">
        /// A list of device driver factories from which to select a device driver type.
        /// </param>
        /// <returns>
        /// A generic device driver type, selected from <paramref name="deviceDriverFactories"/>, if one is found;
        /// otherwise <see langword="null"/>.
        /// </returns>
        public static Type AddWindow(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");

            // Returns the first generic factory's type in enumeration order, or null when none is
            // generic or the input is empty.
            var genericDeviceDriverFactory =
                deviceDriverFactories.FirstOrDefault(
                    deviceDriverFactory => deviceDriverFactory.DeviceClassification.IsGeneric);

            return genericDeviceDriverFactory == null ? null : genericDeviceDriverFactory.DeviceType;
        }
    }
}
