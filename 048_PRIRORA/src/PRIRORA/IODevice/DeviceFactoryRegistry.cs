/*
 * Process-wide registry of device driver factories, created lazily on first access to Instance.
 * Register adds each factory once under a lock and raises the classifications-changed event.
 * Readers take a locked snapshot through Factories, so lookups such as GetFactoryAndDeviceType
 * walk a copy that later registrations do not disturb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice
{
    public class DeviceFactoryRegistry
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource
        ("IODevice.DeviceFactoryRegistry");

        private static readonly Lazy<DeviceFactoryRegistry> Lazy =
            new Lazy<DeviceFactoryRegistry>(() => new DeviceFactoryRegistry());

        public static DeviceFactoryRegistry Instance
        {
            get { return Lazy.Value; }
        }

        private readonly List<ICreatesDeviceDrivers> factories = new List<ICreatesDeviceDrivers>();

        private DeviceFactoryRegistry() {}

        public event EventHandler<ClassificationsValueEventArgs> SupportedClassificationsChanged;

        public IEnumerable<ICreatesDeviceDrivers> Factories
        {
            get
            {
                lock (factories)
                {
                    // Copying under the lock lets callers enumerate without holding it while
                    // Register changes the list.
                    return factories.ToArray();
                }
            }
        }

        public Classification[] SupportedClassifications
        {
            get
            {
                // Flattens every factory's classification keys, so a classification offered by two
                // factories appears twice.
                return Factories
                    .SelectMany(factory => factory.SupportedClassifications.Keys)
                    .ToArray();
            }
        }

        // Keep all use of supported DeviceDriverClassifications in one location
        private void OnSupportedClassificationChanged()
        {
            var handler = SupportedClassificationsChanged;
            if (handler != null)
            {
                handler(this, new ClassificationsValueEventArgs(SupportedClassifications));
            }
        }

        public bool Register(ICreatesDeviceDrivers factory)
        {
            lock (factories)
            {
                if (factories.Contains(factory))
                {
                    return false;
                }
                factories.Add(factory);
                // Raised while the lock is held; building the event args reads Factories again,
                // which re-enters the same lock on this thread.
                OnSupportedClassificationChanged();
            }
            return true;
        }

        public Tuple<ICreatesDeviceDrivers, Type> GetFactoryAndDeviceType(Classification classification)
        {
            // Factories are checked in registration order: the first with an equal key wins and
            // its first matching Type is returned, or null when none match.
            return Factories
                .Select(factory => new { factory, matches = factory.SupportedClassifications.Where(pair => pair.Key.Equals(classification))})
                .Where(pairs => pairs.matches.Any())
                .Select(pairs => Tuple.Create(pairs.factory, pairs.matches.First().Value))
                .FirstOrDefault();
        }
    }
}
