using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.A32.Driver
{
	/// <summary>
	/// A class that composes the driver with the global list of DanteDeviceDriverFactory
	/// </summary>
	public static class DriverComposer
	{
		/// <summary>
		/// Register with the global dictionary
		/// </summary>
		public static void ComposeDriver() => GlobalDanteDeviceDriversFactory.Instance.
			 RegisterDeviceDriverFactory(new DeviceDriver.Factory(new DeviceClassification()));
	}
}
