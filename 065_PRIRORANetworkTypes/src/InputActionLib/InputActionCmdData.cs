/*
 * Abstract root of the input action commands. KnownType lets DataContract restore the concrete
 * set, delete, set-enabled or set-one-shot type, and ProtoInclude tags 100 to 103 do the same for
 * protobuf.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// Base class for input action command data
	/// </summary>
	[DataContract]
	[ProtoContract]
	[KnownType(typeof(InputActionCmdDataSet))]
	[KnownType(typeof(InputActionCmdDataSetEnabled))]
	[KnownType(typeof(InputActionCmdDataSetOneShot))]
	[KnownType(typeof(InputActionCmdDataDelete))]
	[ProtoInclude(100, typeof(InputActionCmdDataSet))]
	[ProtoInclude(101, typeof(InputActionCmdDataDelete))]
	[ProtoInclude(102, typeof(InputActionCmdDataSetEnabled))]
	[ProtoInclude(103, typeof(InputActionCmdDataSetOneShot))]
	public abstract class InputActionCmdData
	{
		protected InputActionCmdData()
		{
		}
	}
}
