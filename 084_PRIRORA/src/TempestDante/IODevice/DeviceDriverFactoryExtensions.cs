/*
 * LINQ helpers over device driver factories. They map classifications to driver types, pick the
 * factories whose classification accepts a browsed device, and find the first generic driver type.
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
    internal static class DeviceDriverFactoryExtensions
    {
        public static Dictionary<Classification, Type> ToSupportedClassifications(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            // ToDictionary throws ArgumentException if two factories give equal classifications,
            // and ArgumentNullException if one gives a null classification.
            return deviceDriverFactories.ToDictionary(factory => (Classification)factory.DeviceClassification, factory => factory.DeviceType);
        }

        public static DeviceDriverFactory[] MatchingBrowsedDevice(this IEnumerable<DeviceDriverFactory> deviceDriverFactories, BrowsedDeviceProperties properties)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            PriroraAssert.Assert(properties != null, "browsedDeviceProperties != null");
            // Factories with a null classification are skipped rather than asked. The result is an
            // array in input order and may be empty.
            return deviceDriverFactories.Where(factory =>
            {
                var deviceClass = factory.DeviceClassification;
                return deviceClass != null && deviceClass.CheckBrowsedDevice(properties);
            }).ToArray();
        }

        /// <summary>
        /// Returns the DeviceType of the first factory, in enumeration order, whose classification
        /// IsGeneric, or null when there is none.
        /// </summary>
        public static Type FirstGenericDeviceType(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            // Unlike MatchingBrowsedDevice, this does not guard against a null classification.
            var deviceDriverFactory = deviceDriverFactories.FirstOrDefault(item => item.DeviceClassification.IsGeneric);
            if (deviceDriverFactory == null)
            {
                return null;
            }
            
            return deviceDriverFactory.DeviceType;
        }
    }
}
