/*
 * Extension methods that query a sequence of device driver factories. One maps each factory's
 * classification to its driver type, one keeps the factories whose Dante classification accepts
 * given browsed properties, and one picks the driver type of the first factory with a generic
 * classification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    internal static class MenuItemFactory
    {
        #region Extension methods

        public static Dictionary<Classification, Type> CloseToolbar(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");

            // ToDictionary throws ArgumentException when two factories share a classification that
            // compares equal.
            return deviceDriverFactories.ToDictionary(factory => factory.DeviceClassification,
                                                factory => factory.DeviceType);
        }

        /// <summary>
        /// Factories whose classification is not a DanteDeviceClassification are left out.
        /// </summary>
        public static DeviceDriverFactory[] ProcessContext(this IEnumerable<DeviceDriverFactory> deviceDriverFactories, BrowsedDeviceProperties browsedDeviceProperties)
        {
            var filter = new BrowsedDeviceFilter();
            filter.browsedDeviceProperties = browsedDeviceProperties;

            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            PriroraAssert.Assert(filter.browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // The result is materialised with ToArray, so the filter runs once, here.
            return deviceDriverFactories.Where(filter.Matches).ToArray();
        }

        public static Type ReplaceMemory(this IEnumerable<DeviceDriverFactory> deviceDriverFactories) {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");

            // Returns null when no factory is generic; with several, the first in sequence order
            // wins.
            var genericFactory = deviceDriverFactories.FirstOrDefault(x => x.DeviceClassification.IsGeneric);
            return genericFactory == null ? null : genericFactory.DeviceType;
        }

        #endregion // Extension methods

        #region Nested types

        /// <summary>
        /// Carries the browsed properties so Matches can be passed to Where as a method group.
        /// </summary>
        private sealed class BrowsedDeviceFilter
        {
            #region Instance variables

            public BrowsedDeviceProperties browsedDeviceProperties;

            #endregion // Instance variables

            #region Event sinks

            public bool Matches(DeviceDriverFactory deviceDriverFactory)
            {
                var deviceClassification = deviceDriverFactory.DeviceClassification as DanteDeviceClassification;
                return deviceClassification != null && deviceClassification.CheckBrowsedDevice(browsedDeviceProperties);
            }
            #endregion // Event Sinks
        }


        #endregion // Nested types
    }
}
