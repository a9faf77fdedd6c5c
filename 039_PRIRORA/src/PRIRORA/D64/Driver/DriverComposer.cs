/*
 * Registers the D64 driver with the global Dante driver factory by wrapping a new classification
 * in the driver's nested factory.
 */
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.D64.Driver;


namespace PRIRORA.D64.Driver
{
	// Compose your driver into the driver manager
	public static class DriverComposer
	{
		public static void ComposeDriver() 
		{
			GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(
				new DeviceDriver.DeviceFactory(new DeviceClassification())
				);
		}
	}
}
