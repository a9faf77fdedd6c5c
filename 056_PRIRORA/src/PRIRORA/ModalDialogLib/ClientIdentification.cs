/*
 * Serializable identity of a client component: its type, IP address, a random per-instance GUID, a
 * version number and a network group name. A new instance starts with the loopback address and
 * version 1, and UpdateIpAddr can replace the address later. The copy constructor copies every
 * field, including the GUID, so the copy names the same client.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib
{
	[DataContract]
	public class ClientIdentification
	{
		private const int CurrentClientVersion = 1;

		[DataMember]
		public ComponentType CompType { get; private set; }
		[DataMember]
		public string IpAddr { get; private set; }
		[DataMember]
		public Guid ClientGuid { get; private set; }
		[DataMember]
		public int ClientVersion { get; private set; }
		[DataMember]
		public string NetworkGroupName { get; private set; }

		public ClientIdentification(ComponentType type, string netGpName)
		{
			CompType = type;
			IpAddr = IPAddress.Loopback.ToString();
			ClientGuid = Guid.NewGuid();
			ClientVersion = CurrentClientVersion;

			NetworkGroupName = netGpName;
		}

		public ClientIdentification(ClientIdentification other)
		{
			CompType = other.CompType;
			IpAddr = other.IpAddr;
			ClientGuid = other.ClientGuid;
			ClientVersion = other.ClientVersion;
			NetworkGroupName = other.NetworkGroupName;
		}

		public void UpdateIpAddr(string newipAddr)
		{
			IpAddr = newipAddr;
		}

		/// <summary>
		/// Shorter than ToString: it gives only the type and address, without the GUID or version.
		/// </summary>
		public string LocationStr()
		{
			return CompType + " " + IpAddr;
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2} Ver={3}", CompType, IpAddr, ClientGuid, ClientVersion);
		}
	}
}
