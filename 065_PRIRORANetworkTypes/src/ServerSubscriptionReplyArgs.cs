/*
 * Serializable reply record holding a client id, a server connection status, a message and the
 * server's MAC address and machine name. It also provides text and console renderings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[KnownType( typeof (ServerSubscriptionReplyArgs) )]
	[ProtoContract]
	[DataContract]
	public class ServerSubscriptionReplyArgs
	{
		/// <summary>
		/// ClientId starts at -1 and ServerMessage as empty text; the MAC address and machine name
		/// stay null until set.
		/// </summary>
		public ServerSubscriptionReplyArgs( )
		{
			ServerMessage = "";
			ClientId = -1;
		}

		[DataMember ]
		[ProtoMember(1)]
		public int ClientId
		{
			get;
			set;
		}

		[ProtoMember(2)]
		[DataMember ]
		public ServerConnectionStatus ServerStatus
		{
			get;
			set;
		}

		[ProtoMember(3)]
		[DataMember ]
		public string ServerMessage
		{
			get;
			set;
		}

		[ProtoMember(4)]
		[DataMember ]
		public string ServerMacAddress
		{
			get;
			set;
		}

		[ProtoMember(5)]
		[DataMember ]
		public string ServerMachineName
		{
			get;
			set;
		}


		/// <summary>
		/// Leaves out the MAC address and wraps the message in single quotes.
		/// </summary>
		public override string ToString( )
		{
			return System.String.Format( "ID:{0} Status:{1} Server:{2} Message='{3}'", ClientId, ServerStatus, ServerMachineName, ServerMessage );
		}

		/// <summary>
		/// Writes each field on its own console line, prefixed by preamble.
		/// </summary>
		public void Show( string preamble )
		{
			System.Console.WriteLine( "{0}Client ID {1}", preamble, ClientId );
			System.Console.WriteLine( "{0}Server Status {1}", preamble, ServerStatus );
			System.Console.WriteLine( "{0}Server Message {1}", preamble, ServerMessage );
			System.Console.WriteLine( "{0}Server MAC Address {1}", preamble, ServerMacAddress );
			System.Console.WriteLine( "{0}Server Machine Name {1}", preamble, ServerMachineName );
		}
	}
}
