/*
 * Environment flags exposed only through the interface, both fixed to true: metering enabled and
 * heavyweight controller.
 */
namespace NetworkIOController
{
	using System;
	using PRIRORA.TempestDante;
	using PRIRORA.TempestDante.IODevice;
	using PRIRORA.TempestDante.NetworkConfig;
	using PRIRORA.UtilsLib;

	/// <summary>
    ///     Environment settings for a Network I/O Controller device.
    /// </summary>
    internal sealed class DockingPaneLoader : ISpecifiesEnvironmentConfiguration
    {
		public DockingPaneLoader()
		{
		}

        /// <summary>
        /// Explicit implementation, so these flags are reachable only through an
        /// ISpecifiesEnvironmentConfiguration reference.
        /// </summary>
        bool ISpecifiesEnvironmentConfiguration.MeteringIsEnabled
        {
            get { return true; }
        }

		bool ISpecifiesEnvironmentConfiguration.HeavyweightController
		{
			get {return true;}
		}
	}
}
