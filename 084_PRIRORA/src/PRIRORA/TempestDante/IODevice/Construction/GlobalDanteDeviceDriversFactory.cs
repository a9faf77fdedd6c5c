/*
 * Keeps one process-wide list of per-type driver factories and uses it to create Dante drivers,
 * report supported classifications and decide which driver types fit a browsed device. Each
 * factory is registered once, and every lookup by driver type goes through SelectDeviceDrivers,
 * which takes the earliest registered factory whose DeviceType equals the requested type, so
 * registration order decides between factories for the same type. Created drivers get their ConMon
 * host built and the factory's classification copied onto them before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.IODevice;
using TempestDante.IODevice;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class GlobalDanteDeviceDriversFactory : ICreatesDeviceDrivers
    {
        /// <summary>
        /// Created on first access through the Lazy field below.
        /// </summary>
        public static GlobalDanteDeviceDriversFactory Instance { get { return instance.Value; } }

        public void RegisterDeviceDriverFactory(DeviceDriverFactory deviceDriverFactory)
        {
            PriroraAssert.Assert(deviceDriverFactory != null, "deviceDriverFactory != null");

            // Registering the same factory again is ignored, so the list holds it once.
            if (!_factories.Contains(deviceDriverFactory))
            {
                _factories.Add(deviceDriverFactory);
            }
        }

        public void RegisterDeviceDriverFactories(params DeviceDriverFactory[] deviceDriverFactories)
        {
            deviceDriverFactories.ForEach(RegisterDeviceDriverFactory);
        }

        private GlobalDanteDeviceDriversFactory()
        {
            _factories = new List<DeviceDriverFactory>();
        }

        /// <summary>
        /// Returns defaultReturnValue when no factory has exactly this DeviceType; the callback is
        /// not invoked then.
        /// </summary>
        private TReturnValue SelectDeviceDrivers<TReturnValue>(
            Type deviceDriverType, Func<DeviceDriverFactory, TReturnValue> function,
            TReturnValue defaultReturnValue = default(TReturnValue))
        {
            var factory = _factories.FirstOrDefault(p => p.DeviceType == deviceDriverType);

            if (factory == null)
            {
                return defaultReturnValue;
            }

            return function(factory);
        }

        DeviceDriverBase ICreatesDeviceDrivers.CreateDeviceDriver(Type deviceDriverType, IHostsDevices host, int indexOnHost)
        {
            return SelectDeviceDrivers(deviceDriverType, f =>
                {
                    // A factory whose product is not a DanteDeviceDriver yields null here, which
                    // is returned without further setup.
                    var deviceDriver = f.CreateDevice(host, (UInt16)indexOnHost) as DanteDeviceDriver;
                    if (deviceDriver != null)
                    {
                        deviceDriver.BuildConMonDeviceHost();
                        deviceDriver.DanteDeviceClassification = f.DeviceClassification;
                    }
                    return deviceDriver;
                });
        }
        
        public Dictionary<Classification, Type> SupportedClassifications
        {
            get
            {
               return DeviceDriverFactoryExtensions.ToSupportedClassifications(_factories);
            }
        }

        /// <summary>
        /// True only when a factory exists for the type and no registered driver already has the
        /// device's converted id; with no factory it returns false.
        /// </summary>
        internal bool CanCreateDeviceDriversFor(BrowsedDeviceProperties browsedDeviceProperties, Type deviceDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceDriverType != null, "deviceDriverType != null");
            PriroraAssert.Assert(deviceDriverType.IsSubclassOf(typeof (DanteDeviceDriver)), 
                "deviceDriverType.IsSubclassOf(typeof(DanteDeviceDriver))");

            return SelectDeviceDrivers(
                deviceDriverType, 
                f =>
                {
                    var driverDeviceId = f.ConvertDanteDeviceIdToDriverDeviceId(browsedDeviceProperties.DeviceId);
                    return !DeviceDriverLookup.Instance.GetDeviceDrivers(d => d.DeviceId == driverDeviceId).Any();
                }, 
                false);
        }

        /// <summary>
        /// Iterator, so the assert and lookups run only when the result is enumerated. Types of all
        /// factories matching the browsed device are yielded and end the sequence; otherwise the
        /// first generic factory's type is the single result, or nothing if no factory is generic.
        /// </summary>
        internal IEnumerable<Type> GetGenericDeviceTypesFor(BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            var factories = DeviceDriverFactoryExtensions.MatchingBrowsedDevice(_factories, browsedDeviceProperties);
            if (factories.Length > 0)
            {
                foreach (var factory in factories)
                    yield return factory.DeviceType;
                yield break;
            }

            if (_factories.Count(f => f.DeviceClassification.IsGeneric) > 0)
            {
                var factory = _factories.First(f => f.DeviceClassification.IsGeneric);
                yield return factory.DeviceType;
            }
        }

        private static readonly Lazy<GlobalDanteDeviceDriversFactory> instance = 
            new Lazy<GlobalDanteDeviceDriversFactory>(() => new GlobalDanteDeviceDriversFactory());

        private readonly List<DeviceDriverFactory> _factories;
    }
}
