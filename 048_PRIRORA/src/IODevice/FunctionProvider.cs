using System;
using PRIRORA.SolraLor;
using PRIRORA.IODevice;

namespace IODevice
{
	/// <summary>
	/// Base class implementing IHasDeviceIO; the device I/O collections
    /// are not supported by this base.
    /// </summary>
	internal abstract class FunctionProvider : IHasDeviceIO
	{
		/// <summary>
		/// Only derived classes can be made; the base gives no device I/O collections.
		/// </summary>
		protected FunctionProvider() {}

        /// <summary>
        /// Not supported.
        /// </summary>
        public System.Collections.Generic.IEnumerable<DeviceIOCollection>
            DeviceIOCollections
		{
		    // Throws on every read, so callers must not enumerate through this base.
		    get { throw new System.NotSupportedException(); }
		}
	}
}
