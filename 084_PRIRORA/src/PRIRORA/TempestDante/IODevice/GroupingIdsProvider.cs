using System;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Groups;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// This singleton object supplying grouping IDs to objects that need them when
    /// constructing themselves.
    /// </summary>
    public class GroupingIdsProvider : IProvidesGroupingIds
    {
        private IProvidesGroupingIds provider;

        #region Singleton

        private static readonly Lazy<GroupingIdsProvider> instance =
            new Lazy<GroupingIdsProvider>(() => new GroupingIdsProvider());

        #endregion

        /// <summary>
        /// Gets the instance of the singleton.
        /// </summary>
        public static GroupingIdsProvider Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Registers the provider that supplies the grouping IDs.
        /// </summary>
        /// <param name="provider"></param>
        public void RegisterProvider(IProvidesGroupingIds provider)
        {
            // Only one provider may be registered. A second call trips the assert, and the
            // assignment still runs afterwards.
            PriroraAssert.Assert(this.provider == null, "Provider already set.");
            this.provider = provider;
        }

        #region Private constructor so the singleton can't be instantiated otherwise

        private GroupingIdsProvider()
        {
        }

        #endregion

        #region Implementation of IProvidesGroupingIds

        /// <summary>
        /// Gets the grouping ID for a given device origin.
        /// </summary>
        /// <returns>Grouping ID.</returns>
        /// <param name="deviceOrigin">Device origin to return a grouping ID for.</param>
        public GroupingID GetGroupingId(DeviceOrigin deviceOrigin)
        {
            // Until a provider is registered, every origin gets the default "Network IO" grouping
            // ID.
            return provider == null
                ? DefaultDeviceGroupingIdsProvider.Instance.GetGroupingId(deviceOrigin)
                : provider.GetGroupingId(deviceOrigin);
        }

        #endregion
    }
}
