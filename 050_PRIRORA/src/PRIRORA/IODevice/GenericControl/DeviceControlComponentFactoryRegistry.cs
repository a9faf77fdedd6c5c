/*
 * Holds one process-wide, lazily created list of factories for per-device control components.
 * DriverComposer registers factories here, and each DeviceController reads Factories when it is
 * built. Registration and reading of the list reference are guarded by one lock.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl
{
    public sealed class DeviceControlComponentFactoryRegistry
    {
        /// <summary>
        /// Lazy creates the single instance on first access to Instance.
        /// </summary>
        private static readonly System.Lazy<DeviceControlComponentFactoryRegistry> instance = new System.Lazy<DeviceControlComponentFactoryRegistry>(() => new DeviceControlComponentFactoryRegistry());
        private readonly object syncRoot = new object();
        private readonly List<IBuildsDeviceControlComponent> factories = new List<IBuildsDeviceControlComponent>();

        /// <summary>
        /// The private constructor means Instance is the only way to reach the registry.
        /// </summary>
        private DeviceControlComponentFactoryRegistry()
        {
        }

        public static DeviceControlComponentFactoryRegistry Instance
        {
            get { return instance.Value; }
        }

        public void RegisterFactories(params IBuildsDeviceControlComponent[] functionFactories)
        {
            // Each factory goes through RegisterFactory, so every one is asserted non-null.
            // Factories are kept in the order given.
            functionFactories.ForEach(RegisterFactory);
        }

        public void RegisterFactory(IBuildsDeviceControlComponent functionFactory)
        {
            // A null factory fails the assertion. Duplicates are not checked, so registering one
            // twice builds its component twice.
            PriroraAssert.Assert(functionFactory != null);
            lock (syncRoot)
            {
                factories.Add(functionFactory);
            }
        }

        public IEnumerable<IBuildsDeviceControlComponent> Factories
        {
            get
            {
                lock (syncRoot)
                {
                    return factories;
                }
            }
        }
    }
}
