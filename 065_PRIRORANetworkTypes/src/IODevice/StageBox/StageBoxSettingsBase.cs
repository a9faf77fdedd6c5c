/*
 * Abstract base for stage box settings; protobuf tags 100 to 103 let a base-typed field carry any
 * of the four subclasses.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(D3232Settings))]
	[ProtoInclude(101, typeof(Ml3232Settings))]
	[ProtoInclude(102, typeof(MlI32Settings))]
	[ProtoInclude(103, typeof(MlO32Settings))]
	public abstract class StageBoxSettingsBase : DeviceSettings
	{
		protected StageBoxSettingsBase()
		{
		}
	}
}
