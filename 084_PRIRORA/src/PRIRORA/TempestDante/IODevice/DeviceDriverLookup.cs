/*
 * Finds hosted Dante device drivers by id, name, browsed properties or saved settings. Every query
 * filters DanteDevicesHost's hosted devices with a predicate, and the richer lookups build on the
 * simpler ones. The browsed-properties lookup first matches by device id, splitting compatible
 * drivers from clashing ones, and then adds compatible drivers with the same name. A single lazily
 * created instance is shared.
 */
using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PRIRORA.TempestDante.IODevice
{
    public class DeviceDriverLookup
    {
        #region Constructor

        private DeviceDriverLookup()
        {
        }

        /// <summary>
        /// Lazy in its default mode creates the instance once, even under concurrent first access.
        /// </summary>
        private static readonly Lazy<DeviceDriverLookup> m_instance =
            new Lazy<DeviceDriverLookup>(() => new DeviceDriverLookup());

        public static DeviceDriverLookup Instance => m_instance.Value;

        #endregion

        public DanteDeviceDriver[] AllDevices
        {
            get
            {
                // Copies the hosted devices into a new array on each call; Cast throws if any
                // hosted device is not a DanteDeviceDriver.
                return DanteDevicesHost.Instance.HostedDevices.Cast<DanteDeviceDriver>().ToArray();
            }
        }

        internal HashSet<DanteDeviceDriver> GetDeviceDrivers(Func<DanteDeviceDriver, bool> predicate)
        {
            PriroraAssert.Assert(predicate != null);

            return DanteDevicesHost.Instance.HostedDevices.GetDeviceDrivers(predicate);
        }

        internal HashSet<DanteDeviceDriver> GetDeviceDrivers(DeviceId deviceId)
        {
            var request = new
            {
                BrowsedDeviceId = deviceId,

                BrowsedDeviceIdString = deviceId.ToString()
            };

            PriroraAssert.Assert(request.BrowsedDeviceId != null);

            // A driver matches when its DanteDeviceId equals the id, or when its DeviceId string
            // contains the id's text form; a null DeviceId counts as no match.
            return GetDeviceDrivers(x => request.BrowsedDeviceId.Equals(x.DanteDeviceId) ||
                                         (x.DeviceId?.Contains(request.BrowsedDeviceIdString) ?? false));
        }

        /// <summary>
        /// Returns all the device drivers whose name equals the name. When `allowPartialNameMatch` is true, the device drivers whose name contains the name are added after them.
        /// </summary>
        public DanteDeviceDriver[] GetDeviceDrivers(string deviceName, bool allowPartialNameMatch = false)
        {
            var requestByDeviceName = new
            {
                DeviceName = deviceName
            };
            PriroraAssert.Assert(requestByDeviceName.DeviceName != null);

            var exactSolutions = GetDeviceDrivers(x => x.Name == requestByDeviceName.DeviceName);

            if (!allowPartialNameMatch)
            {
                return exactSolutions.ToArray();
            }
            // Exact matches are left out here so that no driver appears twice. With the name
            // "Amp", a driver named "Amp" comes first and one named "Amp 2" after it; the order
            // within each group follows the HashSet.
            var partialMatches = GetDeviceDrivers(x => x.Name.Contains(requestByDeviceName.DeviceName) && !exactSolutions.Contains(x));
            return exactSolutions.Concat(partialMatches).ToArray();
        }

        public HashSet<DanteDeviceDriver> GetDeviceDrivers(BrowsedDeviceProperties browsedDeviceProperties, out HashSet<DanteDeviceDriver> devicesClashingOnModel)
        {
            var request = new
            {
                // ReSharper disable once ImplicitlyCapturedClosure
                BrowsedDeviceProperties = browsedDeviceProperties
            };
            PriroraAssert.Assert(request.BrowsedDeviceProperties != null);

            var matchingDeviceDrivers = new HashSet<DanteDeviceDriver>();

            // Stays null unless some driver found by id is incompatible with the browsed device;
            // drivers found only by name never land here.
            devicesClashingOnModel = null;

            if (request.BrowsedDeviceProperties.DeviceId != null)
            {
                foreach (var deviceDriver in this.GetDeviceDrivers(request.BrowsedDeviceProperties.DeviceId))
                {
                    if (deviceDriver.IsCompatibleWithBrowsedDevice(request.BrowsedDeviceProperties))
                    {
                        matchingDeviceDrivers.Add(deviceDriver);
                    }
                    else
                    {
                        if (devicesClashingOnModel == null)
                        {
                            devicesClashingOnModel = new HashSet<DanteDeviceDriver>();
                        }
                        devicesClashingOnModel.Add(deviceDriver);
                    }
                }
            }

            if (request.BrowsedDeviceProperties.Name != null)
            {
                // Name matches must also be compatible and must not already have been found by id,
                // so an incompatible driver with the same name is left out entirely.
                var extraSolutions = GetDeviceDrivers(x => !matchingDeviceDrivers.Contains(x) &&
                                                            x.IsCompatibleWithBrowsedDevice(request.BrowsedDeviceProperties) &&
                                                            string.Equals(request.BrowsedDeviceProperties.Name, x.Name));
                matchingDeviceDrivers.AddRange(extraSolutions);
            }

            return matchingDeviceDrivers;
        }
        
        public DanteDeviceDriver GetDeviceDriver(DeviceSettings deviceSettings)
        {
            var request0 = new
            {
                // ReSharper disable once ImplicitlyCapturedClosure
                DeviceSettings = deviceSettings
            };
            PriroraAssert.Assert(request0.DeviceSettings != null);

            var request1 = new
            {
                ClassificationName = request0.DeviceSettings.Classification.Name,

                DeviceId = request0.DeviceSettings.Id
            };

            // Only drivers of the same classification are considered; among them a DeviceId match
            // wins over a name match, and the result is null when neither exists.
            var solutions = GetDeviceDrivers(x => x.Classification.Name == request1.ClassificationName);

            var firstSolution = solutions.FirstOrDefault(x => string.Equals(x.DeviceId, request1.DeviceId));

            if (firstSolution != null)
            {
                return firstSolution;
            }

            var request = new
            {
                DeviceName = request0.DeviceSettings.Name
            };

            return solutions.FirstOrDefault(x => string.Equals(x.Name, request.DeviceName));
        }

        public DanteDeviceDriver GetDeviceDriver(string deviceDriverId)
        {
            // Searches a fresh snapshot of all devices for an exact DeviceId match, giving null
            // when nothing matches.
            return AllDevices.FirstOrDefault(x => string.Equals(x.DeviceId, deviceDriverId));
        }
    }
}
