using PRIRORA.IODevice;
using PRIRORA.SolraLor.Groups;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Supplies the default grouping IDs associated with <see cref="IOPort"/>s of various origins.
    /// </summary>
    public sealed class DefaultDeviceGroupingIdsProvider : IProvidesGroupingIds
    {
        /// <summary>
        /// Grouping ID to use for all network IO connections by default.
        /// </summary>
        public static readonly GroupingID DefaultGroupingId = new GroupingID("Network IO");

        #region Singleton

        /// <summary>
        /// Eager, thread-safe singleton: the CLR type initialiser creates it exactly once.
        /// </summary>
        private static readonly DefaultDeviceGroupingIdsProvider instance
            = new DefaultDeviceGroupingIdsProvider();

        public static DefaultDeviceGroupingIdsProvider Instance
        {
            get { return instance; }
        }

        private DefaultDeviceGroupingIdsProvider()
        {
        }

        /// <summary>
        /// The empty static constructor stops the type being marked beforefieldinit, so the
        /// instance and DefaultGroupingId are initialised on first use of the type rather than at a
        /// time the runtime chooses.
        /// </summary>
        static DefaultDeviceGroupingIdsProvider()
        {
        }

        #endregion

        #region Implementation of IProvidesGroupingIds

        /// <summary>
        /// Gets the grouping ID for the specified device origin in the network I/O tree.
        /// </summary>
        /// <param name="deviceOrigin">The device origin.</param>
        /// <returns>The grouping ID to use for the device origin.</returns>
        public GroupingID GetGroupingId(DeviceOrigin deviceOrigin) => DefaultGroupingId;

        #endregion
    }
}
