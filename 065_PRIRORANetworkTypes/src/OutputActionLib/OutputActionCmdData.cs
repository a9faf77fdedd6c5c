/*
 * Abstract root of the commands that change an output action: set, delete, set enabled and set
 * one-shot. ProtoInclude tags 100 to 103 mark the concrete type in protobuf-net, and KnownType
 * lists the same four for DataContract. A new command needs both attributes, and the existing tags
 * must stay unchanged.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[ProtoContract]
	[ProtoInclude(100, typeof(OutputActionCmdDataSet))]
	[ProtoInclude(101, typeof(OutputActionCmdDataDelete))]
	[ProtoInclude(102, typeof(OutputActionCmdDataSetEnabled))]
	[ProtoInclude(103, typeof(OutputActionCmdDataSetOneShot))]
	[DataContract]
	[KnownType(typeof(OutputActionCmdDataSetOneShot))]
	[KnownType(typeof(OutputActionCmdDataDelete))]
	[KnownType(typeof(OutputActionCmdDataSetEnabled))]
	[KnownType(typeof(OutputActionCmdDataSet))]
	public abstract class OutputActionCmdData
	{
		protected OutputActionCmdData()
		{}
	}
}
