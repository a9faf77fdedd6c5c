/*
 * Stage box settings that carry only DAC settings, under protobuf tag 1.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
	[DataContract]
	[ProtoContract]
	public class MlO32Settings : StageBoxSettingsBase, IHasDacSettings
	{
		public MlO32Settings()
		{
			// The array starts empty rather than null.
			Dacs = new DacSettings[0];
		}

		#region IHasDacSettings...

		/// <summary>
		/// The settings for the DACs.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public DacSettings[] Dacs { get; set; }

		#endregion IHasDacSettings...
	}
}
