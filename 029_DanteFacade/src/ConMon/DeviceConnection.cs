using System.Net;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// The link to a remote device on one network: the local adapter it goes through, the endpoint
	/// the routing API talks to and the interface status the device reports for that network.
	/// </summary>
	public class DeviceConnection
	{
		public DeviceConnection(string localHostInterfaceName, IPEndPoint remoteEndpoint, NetworkInterfaceStatus remoteInterfaceStatus)
		{
			LocalHostInterfaceName = localHostInterfaceName;
			RemoteEndpoint = remoteEndpoint;
			RemoteInterfaceStatus = remoteInterfaceStatus;
		}

		public string LocalHostInterfaceName { get; }

		public IPEndPoint RemoteEndpoint { get; set; }

		public NetworkInterfaceStatus RemoteInterfaceStatus { get; set; }

		/// <summary>True when the device reports an address other than the one the endpoint still uses.</summary>
		public bool RemoteEndpointIsStale
		{
			get
			{
				return RemoteEndpoint != null && RemoteInterfaceStatus != null && !RemoteEndpoint.Address.Equals(RemoteInterfaceStatus.IpAddress);
			}
		}

		public override string ToString()
		{
			return LocalHostInterfaceName + " -> " + RemoteEndpoint + " (" + RemoteInterfaceStatus + ")";
		}
	}
}
