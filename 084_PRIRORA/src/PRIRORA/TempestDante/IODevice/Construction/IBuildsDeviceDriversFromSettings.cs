using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.TempestDante.IODevice.Construction {
	/// <summary>
	/// Builds a driver that matches stored device settings rather than a browsed device.
	/// </summary>
	public interface IBuildsDeviceDriversFromSettings {
		/// <summary>
		///     construct a device driver which matches the requested settings.
		/// </summary>
		/// <param name="deviceSettings"></param>
		/// <returns></returns>
		DanteDeviceDriver BuildDeviceDriverFromSettings(DeviceSettings deviceSettings);
	}
}
