using System.ComponentModel.Composition;
using System.Linq;

using DanteFacade.Browsing;

using DanteSerialUpdate;

using PRIRORA.SerialUpdate;

namespace PRIRORA.DanteSerialUpdate
{
	/// <summary>
	///     Look for a data directory path on a given Device.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class ProgramDataPathLookup
	{
		/// <summary>
		///     Provides the serial port of a given device.
		/// </summary>
		[Import]
		private DanteSerialDevicesManager serialPortProvider;
		/// <summary>
		///     Return the device data directory path associated with a given device.
		/// </summary>
		/// <param name="device">Dante device whose directory path is to be returned</param>
		/// <returns>
		///     The directory path of device data (logs, config files, etc.) on the device, or null if the device
		///     provider cannot be determined.
		/// </returns>
		public string GetProgramDataDirectory(Device device)
		{
			// Both a null result and a result without a device proxy mean the device provider
			// cannot be determined, and give null.
			var result = serialPortProvider.GetOrOpenPort(device, false);
			if (result == null)
			{
				return null;
			}

			if (result.DeviceProxy == null)
			{
				return null;
			}

			// First registered provider whose handler claims the device wins, so registration
			// order decides ties; every provider's DeviceHandler must be a
			// ProgrammableDeviceHandler or the cast throws.
			var found = ProgramDataPathProvidersRegistry.Instance.All.FirstOrDefault(value => value.DeviceHandler.HandlesDevice(result.DeviceProxy));
			return found?.DirectoryPath;
		}
	}
}
