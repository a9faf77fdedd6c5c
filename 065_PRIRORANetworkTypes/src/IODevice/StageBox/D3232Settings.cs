/*
 * Stage box settings that hold arrays of AES input-pair and output-pair settings under protobuf
 * tags 1 and 2.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
	[ProtoContract]
	[DataContract]
	public class D3232Settings : StageBoxSettingsBase, IHasAesInputPairSettings, IHasAesOutputPairSettings
	{
		/// <summary>
		/// Both arrays start empty rather than null until they are assigned.
		/// </summary>
		public D3232Settings()
		{
			AesInputs = new AesInputPairSettings[0];
			AesOutputs = new AesOutputPairSettings[0];
		}

		#region IHasAesInputPairSettings...

		[DataMember]
		[ProtoMember(1)]
		public AesInputPairSettings[] AesInputs { get; set; }

		#endregion IHasAesInputPairSettings...

		#region IHasAesOutputPairSettings...

		[ProtoMember(2)]
		[DataMember]
		public AesOutputPairSettings[] AesOutputs { get; set; }

		#endregion IHasAesOutputPairSettings...
	}
}
