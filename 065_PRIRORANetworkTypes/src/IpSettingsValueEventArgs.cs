/*
 * Event value describing one network adapter's IP configuration: address mode, address, mask,
 * gateway, adapter id and any configuration error text. It has value equality over those fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class IpSettingsValueEventArgs : ValueEventArgs
	{
		public IpSettingsValueEventArgs( )
		{
			ConnectionName = "Unknown";
			NetAdapterIdString = "";
			ConfigurationErrorString = "";
			Mode = AdapterAddressMode.Dhcp;
			IpAddress = DefaultIpAddrStr;
			SubnetMask = DefaultIpAddrStr;
			Gateway = DefaultIpAddrStr;
		}

		/// <summary>
		/// Static, so it is initialized before any instance constructor reads it.
		/// </summary>
		public static readonly string DefaultIpAddrStr = IPAddress.Any.ToString();

		[DataMember ]
		[ProtoMember(1)]
		public string ConnectionName
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(2)]
		public AdapterAddressMode Mode
		{
			get;
			set;
		}

		[ProtoMember(3)]
		[DataMember ]
		public string IpAddress
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(4)]
		public string SubnetMask
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(5)]
		public string Gateway
		{
			get;
			set;
		}

		[ProtoMember(6)]
		[DataMember ]
		public string NetAdapterIdString
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(7)]
		public string ConfigurationErrorString
		{
			get;
			set;
		}


		/// <summary>
		/// ConnectionName takes no part in equality. The strings are compared through
		/// object.Equals, so two nulls count as equal.
		/// </summary>
		public bool Equals( IpSettingsValueEventArgs other )
		{
			if (( other == null) )
			{
				return false;
			}
			if (( other.GetType( ) != GetType( )) )
			{
				return false;
			}
			return Equals(IpAddress, other.IpAddress) &&
			       Equals(SubnetMask, other.SubnetMask) &&
			       Equals(Gateway, other.Gateway) &&
			       Equals(NetAdapterIdString, other.NetAdapterIdString) &&
			       Equals(ConfigurationErrorString, other.ConfigurationErrorString) &&
			       Mode == other.Mode;
		}

		public override bool Equals( object obj )
		{
			if (ReferenceEquals( obj, this ))
			{
				return true;
			}
			return Equals(obj as IpSettingsValueEventArgs);
		}

		/// <summary>
		/// Multiplies together the hashes of exactly the fields Equals compares, so equal values
		/// hash equally. All five strings must be non-null here.
		/// </summary>
		public override int GetHashCode( )
		{
			unchecked
			{
				var hash = IpAddress.GetHashCode();
				hash *= SubnetMask.GetHashCode( );
				hash *= Gateway.GetHashCode( );
				hash *= Mode.GetHashCode( );
				hash *= ConfigurationErrorString.GetHashCode( );
				return hash * NetAdapterIdString.GetHashCode( );
			}
		}

		/// <summary>
		/// Omits ConnectionName and Gateway.
		/// </summary>
		public override string ToString( )
		{
			return String.Format("{0} {1} {2} {3} {4}", NetAdapterIdString, Mode, IpAddress, SubnetMask, ConfigurationErrorString);
		}
	}
}
