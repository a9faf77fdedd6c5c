/*
 * Serializable record pairing a console path name with its format identifier and bus feed point.
 * The three-argument constructor sets all of them, and the parameterless one leaves them unset for
 * deserializers.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Load and save console path information, and associated data
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ConsoleConfigPathInfo
	{
		public ConsoleConfigPathInfo( string name, FormatId fId, BusFeedPoint feedPoint )
		{
			Name = name;
			FormatInfo = fId;
			FeedPoint = feedPoint;
		}

		public ConsoleConfigPathInfo( )
		{
		}

		[ProtoMember(1)]
		[DataMember ]
		public string Name
		{
			get;
			private set;
		}

		[ProtoMember(2)]
		[DataMember ]
		public FormatId FormatInfo
		{
			get;
			private set;
		}

		[DataMember ]
		[ProtoMember(3)]
		public BusFeedPoint FeedPoint
		{
			get;
			private set;
		}

		/// <summary>
		/// Joins the three values with single spaces; a null member appears as an empty string.
		/// </summary>
		public override string ToString( )
		{
			return Name + " " + FormatInfo + " " + FeedPoint;
		}
	}
}
