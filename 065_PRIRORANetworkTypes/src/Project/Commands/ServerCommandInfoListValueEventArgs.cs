/*
 * Carries a list of CommandInfo entries. The list-taking constructor stores the given reference as
 * is, so a null argument stays null. The parameterless constructor creates an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Project.Commands
{
	[DataContract, ProtoContract]
	public class ServerCommandInfoListValueEventArgs : ValueEventArgs
	{
		public ServerCommandInfoListValueEventArgs(List<CommandInfo> cmdInfos)
		{
			CommandInfoList = cmdInfos;
		}

		public ServerCommandInfoListValueEventArgs()
		{
			CommandInfoList = new List<CommandInfo>();
		}

		[ProtoMember(1), DataMember]
		public List<CommandInfo> CommandInfoList { get; set; } 
	}
}
