/*
 * Stage box settings that carry only ADC settings, under protobuf tag 1.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
	[DataContract]
	[ProtoContract]
	public class MlI32Settings : StageBoxSettingsBase, IHasAdcSettings
	{
		public MlI32Settings()
		{
			// The array starts empty rather than null.
			Adcs = new AdcSettings[0];
		}

		#region IHasAdcSettings...

		/// <summary>
		/// The settings for the ADCs.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public AdcSettings[] Adcs { get; set; }

		#endregion IHasAdcSettings...
	}
}
