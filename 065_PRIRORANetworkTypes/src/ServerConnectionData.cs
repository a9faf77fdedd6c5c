/*
 * Extends the endpoint record with a server's connection status, command, discovery state, model,
 * software version, protocol version and hide flag. The copy constructor duplicates both base and
 * server fields. ToString and Show add the server part to the base output.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[KnownType( typeof (ServerConnectionData) )]
	[ProtoContract]
	[DataContract]
	public class ServerConnectionData : EndpointConnectionData
	{
		/// <summary>
		/// Only this constructor runs InitDefaults; the parameterless one leaves
		/// ControlSoftwareVersion null.
		/// </summary>
		public ServerConnectionData( ComponentType type, string name )
			:
				base( type, name )
		{
			InitDefaults();
		}

		public ServerConnectionData( ServerConnectionData s )
			: base( s )
		{
			ServerStatus = s.ServerStatus;
			ServerCommand = s.ServerCommand;
			DiscoveryStatus = s.DiscoveryStatus;
			ServerModel = s.ServerModel;
			// A null version in the source becomes an empty string in the copy.
			ControlSoftwareVersion = s.ControlSoftwareVersion ?? "";
			ConnectionProtocolMajorVer = s.ConnectionProtocolMajorVer;
			ConnectionProtocolMinorVer = s.ConnectionProtocolMinorVer;
			HideFromUser = s.HideFromUser;
		}

		public ServerConnectionData( )
		{
		}

		private void InitDefaults( )
		{
			ControlSoftwareVersion = "";
		}


		/// <summary>
		/// The tags restart at 1 because they belong to this subclass's own message under include
		/// tag 100, so they do not clash with base tags.
		/// </summary>
		[ProtoMember(1)]
		[DataMember( )]
		public ServerConnectionStatus ServerStatus
		{
			get;
			set;
		}

		[ProtoMember(2)]
		[DataMember( )]
		public ServerConnectionCommand ServerCommand
		{
			get;
			set;
		}

		[ProtoMember(3)]
		[DataMember( )]
		public ServerDiscoveryStatus DiscoveryStatus
		{
			get;
			set;
		}

		[ProtoMember(4)]
		[DataMember( )]
		public Model ServerModel
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(5)]
		public string ControlSoftwareVersion
		{
			get;
			set;
		}

		[ProtoMember(6)]
		[DataMember( )]
		public int ConnectionProtocolMajorVer
		{
			get;
			set;
		}

		[ProtoMember(7)]
		[DataMember ]
		public int ConnectionProtocolMinorVer
		{
			get;
			set;
		}

		[ProtoMember(8)]
		[DataMember ]
		public bool HideFromUser
		{
			get;
			set;
		}

		/// <summary>
		/// Address is printed under the URI label, and the endpoint IP address is appended last.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() +
			       string.Format(
				       ", Status={0} CMD={1} URI={2} Disc={3} Model={4},", ServerStatus, ServerCommand, Address, DiscoveryStatus, ServerModel) +
			       string.Format(" SW={0} ProtoVer={1}.{2} Hide={3} ", ControlSoftwareVersion,
				       ConnectionProtocolMajorVer, ConnectionProtocolMinorVer, HideFromUser) + "IP=" + EndPointIpAddress;
		}

		/// <summary>
		/// Declared without override, so it hides the base Show. A call through an
		/// EndpointConnectionData reference prints only the base fields. Here the base fields
		/// follow, indented by two spaces.
		/// </summary>
		public void Show( string preamble )
		{
			Console.WriteLine( "{0}ServerStatus {1}", preamble, ServerStatus );
			Console.WriteLine( "{0}ServerCommand {1}", preamble, ServerCommand );
			Console.WriteLine( "{0}DiscoveryStatus {1}", preamble, DiscoveryStatus );
			Console.WriteLine( "{0}ServerModel {1}", preamble, ServerModel );
			Console.WriteLine( "{0}ControlSoftwareVersion \"{1}\"", preamble, ControlSoftwareVersion );
			Console.WriteLine( "{0}ConnectionProtocolMajorVer {1}", preamble, ConnectionProtocolMajorVer );
			Console.WriteLine( "{0}ConnectionProtocolMinorVer {1}", preamble, ConnectionProtocolMinorVer );
			Console.WriteLine( "{0}HideFromUser {1}", preamble, HideFromUser );
			Console.WriteLine( "{0}EndpointConnectionData:", preamble );
			base.Show( "  " + preamble );
		}
	}
}
