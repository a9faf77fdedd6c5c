/*
 * Carries one patch routing command, together with a path argument and a free string argument.
 * Values are set only through the constructor.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
	[DataContract, ProtoContract]
	public class PatchRoutingValueEventArgs : ValueEventArgs
	{

		public PatchRoutingValueEventArgs()
		{ }

		/// <summary>
		/// The filePath parameter is stored as PathArgument. The parameterless constructor leaves
		/// both strings null.
		/// </summary>
		public PatchRoutingValueEventArgs(PatchRoutingCommand command, string filePath, string argument)
		{
			PatchRoutingCmd = command;
			PathArgument = filePath;
			StringArgument = argument;
		}

		[ProtoMember(1), DataMember]
		public PatchRoutingCommand PatchRoutingCmd { get; private set; }
		[ProtoMember(2), DataMember]
		public string PathArgument { get; private set; }
		[ProtoMember(3), DataMember] 
		public string StringArgument { get; private set; }

	}
}
