/*
 * A delete command with no data. The command type itself is the whole instruction.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[ProtoContract, DataContract]
	public class OutputActionCmdDataDelete : OutputActionCmdData
	{}
}
