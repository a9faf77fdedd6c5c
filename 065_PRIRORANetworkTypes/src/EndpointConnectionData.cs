/*
 * Describes one network endpoint (component type, machine and user names, process id, addresses,
 * status) for protobuf-net and DataContract serialization, with its two subclasses encoded under
 * include tags 100 and 101. Equality and hashing rest on only three fields: machine name, endpoint
 * type and process id. Two records that differ in address, index or status still compare equal. A
 * copy constructor duplicates every member, and DiagName, ToString and Show render the record as
 * text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[KnownType( typeof (ServerConnectionData) )]
	[ProtoContract]
	[KnownType( typeof (ClientConnectionData) )]
	[ProtoInclude( 101, typeof (ClientConnectionData) )]
	[ProtoInclude( 100, typeof (ServerConnectionData) )]
	public class EndpointConnectionData
	{
		/// <summary>
		/// Sentinel value; m_instanceId holds it until something assigns InstanceId.
		/// </summary>
		public const int DefaultEndpointId = -1;
		/// <summary>
		/// These private backing fields are serialized directly instead of through their
		/// properties, so tags 1 and 11 must stay unique among this class's ProtoMember tags.
		/// </summary>
		[DataMember( )]
		[ProtoMember(1)]
		private bool m_isLocal;
		[DataMember( )]
		[ProtoMember(11)]
		private int m_instanceId = DefaultEndpointId;

		#region constructors
		/// <summary>
		/// Uses the given name as both machine and user name, and takes the process id from
		/// ProcessUtil.GetProcessId.
		/// </summary>
		public EndpointConnectionData( ComponentType type, string name )
		{
			EndpointType = type;
			EndpointNetworkComponentType = "Oh dear.";
			EndpointMachineName = name;
			EndpointUserName = name;
			EndpointProcessId = ProcessUtil.GetProcessId( );
		}

		/// <summary>
		/// Copies every member, including the private instance id; string members are shared by
		/// reference, which strings' immutability makes harmless.
		/// </summary>
		public EndpointConnectionData( EndpointConnectionData e )
		{
			EndpointType = e.EndpointType;
			EndpointNetworkComponentType = e.EndpointNetworkComponentType;
			EndPointIpAddress = e.EndPointIpAddress;
			EndpointMachineName = e.EndpointMachineName;
			EndpointUserName = e.EndpointUserName;
			EndpointProcessId = e.EndpointProcessId;
			Address = e.Address;
			StatusMessage = e.StatusMessage;
			m_instanceId = e.m_instanceId;
			Index = e.Index;
			ConnectivityMode = e.ConnectivityMode;
			IsLocal = e.IsLocal;
		}


		public EndpointConnectionData( )
		{
		}

		public bool IsLocal
		{
			get
			{
				return m_isLocal;
			}

			set
			{
				m_isLocal = value;
			}
		}


		[ProtoMember(2)]
		[DataMember( )]
		public ComponentType EndpointType
		{
			get;
			set;
		}

		[ProtoMember(3)]
		[DataMember ]
		public string EndpointNetworkComponentType
		{
			get;
			set;
		}
		#endregion constructors

		[DataMember ]
		[ProtoMember(4)]
		public string EndpointMachineName
		{
			get;
			set;
		}

		[DataMember( )]
		[ProtoMember(5)]
		public string EndpointUserName
		{
			get;
			set;
		}

		[ProtoMember(6)]
		[DataMember ]
		public int EndpointProcessId
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(8)]
		public string EndPointIpAddress
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(10)]
		public string StatusMessage
		{
			get;
			set;
		}

		public int InstanceId
		{
			get
			{
				return m_instanceId;
			}

			set
			{
				m_instanceId = value;
			}
		}

		[DataMember ]
		[ProtoMember(12)]
		public string Address
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(13)]
		public int? Index
		{
			get;
			set;
		}

		[ProtoMember(14)]
		[DataMember ]
		public string ConnectivityMode
		{
			get;
			set;
		}

		/// <summary>
		/// Records of different runtime types never match, even with equal fields; otherwise
		/// machine names must match ordinally (case-sensitive), and type and process id must be
		/// equal.
		/// </summary>
		public bool Equals( EndpointConnectionData other )
		{
			if (( other == null) )
			{
				return false;
			}
			if (( other.GetType( ) != GetType( )) )
			{
				return false;
			}
			return (string.Equals( EndpointMachineName, other.EndpointMachineName, StringComparison.Ordinal ) && EndpointType == other.EndpointType && EndpointProcessId == other.EndpointProcessId);
		}

		/// <summary>
		/// A null argument, or one of another type, becomes null through the as cast and so yields
		/// false.
		/// </summary>
		public override bool Equals( object obj )
		{
			if (ReferenceEquals( obj, this ))
			{
				return true;
			}
			return Equals(obj as EndpointConnectionData);
		}

		/// <summary>
		/// Hashes the same three fields Equals compares, so equal records get equal hashes.
		/// Example: name hash 2 and type hash 3 give 2 + 34 + 3 = 39, then 39 + 663 + the process
		/// id hash. EndpointMachineName must be non-null.
		/// </summary>
		public override int GetHashCode( )
		{
			unchecked
			{
				int hash = EndpointMachineName.GetHashCode();
				hash += ( hash * 17 ) + EndpointType.GetHashCode( );
				return hash + ( hash * 17 ) + EndpointProcessId.GetHashCode( );
			}
		}

		/// <summary>
		/// Produces machine-type-instance-LOCAL or -REMOTE; a remote record with instance id 3 ends
		/// in -3-REMOTE.
		/// </summary>
		public string DiagName( )
		{
			return ($"{EndpointMachineName}-{EndpointType}-{InstanceId}-{( IsLocal ? "LOCAL" : "REMOTE" )}");
		}

		/// <summary>
		/// A null Index prints as the word null; a set Index is formatted with invariant culture.
		/// </summary>
		public override string ToString( )
		{
			return String.Format(
				"{0}_{1}:Id={2} PID={3} local={4} Idx={5} UsrNme={6}", EndpointMachineName, EndpointType.ShortEnumName(), InstanceId, EndpointProcessId, IsLocal, Index?.ToString(CultureInfo.InvariantCulture) ?? "null", EndpointUserName);
		}

		/// <summary>
		/// Writes one console line per member, each prefixed with preamble so callers can indent
		/// nested output.
		/// </summary>
		public virtual void Show( string preamble )
		{
			Console.WriteLine( "{0}Is Local {1}", preamble, IsLocal );
			Console.WriteLine( "{0}Endpoint Type {1}", preamble, EndpointType );
			Console.WriteLine( "{0}Endpoint Network Component Type {1}", preamble, EndpointNetworkComponentType );
			Console.WriteLine( "{0}Endpoint Machine Name \"{1}\"", preamble, EndpointMachineName );
			Console.WriteLine( "{0}Endpoint User Name \"{1}\"", preamble, EndpointUserName );
			Console.WriteLine( "{0}Endpoint Process ID {1}", preamble, EndpointProcessId );
			Console.WriteLine( "{0}Endpoint IP Address [{1}]", preamble, EndPointIpAddress );
			Console.WriteLine( "{0}Status Message \"{1}\"", preamble, StatusMessage );
			Console.WriteLine( "{0}Instance ID {1}", preamble, InstanceId );
			Console.WriteLine( "{0}Address \"{1}\"", preamble, Address );
			Console.WriteLine( "{0}Index {1}", preamble, Index?.ToString( CultureInfo.InvariantCulture ) ?? "null" );
			Console.WriteLine( "{0}Connectivity Mode \"{1}\"", preamble, ConnectivityMode );
		}
	}
}
