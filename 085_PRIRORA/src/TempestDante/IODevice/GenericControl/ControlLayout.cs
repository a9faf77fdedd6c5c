/*
 * Builds one address string for each network connection of a Dante device driver, in the order the
 * NetworkConnections dictionary enumerates them.
 */
namespace TempestDante.IODevice.GenericControl;

using System.Linq;

using PRIRORA.DanteDotNet;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice;

internal static class ControlLayout {
	public static List<string> ConnectConfig(this DanteDeviceDriver deviceDriver) {
		Func<DeviceConnection, string> addressSelector;
		// Online state is read once per call; while offline, every entry in the result is an empty
		// string.
		if (deviceDriver.IsOnline) addressSelector = GetRemoteIpAddress;
		else addressSelector = GetEmptyAddress;
		return deviceDriver.NetworkConnections.Select(GetConnection).Select(addressSelector).ToList();
	}

	/// <summary>
	/// A null connection or a remote interface that is not up gives an empty string; otherwise the
	/// result is the remote interface's IP address as text.
	/// </summary>
	private static string GetRemoteIpAddress(DeviceConnection? connection) {
		if (connection == null) return string.Empty;
		var status = connection.RemoteInterfaceStatus;
		if (!status.IsUp) return string.Empty;
		return status.IpAddress.ToString();
	}

	private static string GetEmptyAddress(DeviceConnection connection) {
		return string.Empty;
	}

	private static DeviceConnection? GetConnection(KeyValuePair<NetworkId, DeviceConnection> entry) {
		return entry.Value;
	}
}
