/*
 * Pairs a numeric command id with a CommandType. Both have public setters, and the parameterless
 * constructor leaves them at their defaults.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Project.Commands
{
	[DataContract, ProtoContract]
	public class CommandInfo
	{
		public CommandInfo(int id, CommandType type)
		{
			CmdId = id;
			CmdType = type;
		}

		// For serialization.
		public CommandInfo() { }

		[DataMember, ProtoMember(1)]
		public int CmdId { get; set; }

		[DataMember, ProtoMember(2)]
		public CommandType CmdType { get; set; }
	}
}
