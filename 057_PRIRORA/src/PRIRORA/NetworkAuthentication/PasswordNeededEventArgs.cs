/*
 * Event data naming the IP address and component type for which a password is needed; both values
 * are fixed by the constructor, since the property setters are private.
 */
using System;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkAuthentication
{
	public class PasswordNeededEventArgs : EventArgs
	{
		public PasswordNeededEventArgs(string ipAddress, NetworkComponentType componentType)
		{
			IpAddress = ipAddress;
			ComponentType = componentType;
		}

		#region Properties

		private string ipAddress;
		public string IpAddress
		{
			get
			{
				return ipAddress;
			}
			private set
			{
				ipAddress = value;
			}
		}

		private NetworkComponentType componentType;
		public NetworkComponentType ComponentType
		{
			get
			{
				return componentType;
			}
			private set
			{
				componentType = value;
			}
		}

		#endregion
	}
}
