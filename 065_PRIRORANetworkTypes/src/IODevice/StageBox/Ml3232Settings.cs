using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
	[DataContract]
	[ProtoContract]
	public class Ml3232Settings : StageBoxSettingsBase, IHasAdcSettings, IHasDacSettings
	{
		/// <summary>
		/// Empty arrays keep Adcs and Dacs non-null when nothing is received for them.
		/// </summary>
		public Ml3232Settings()
		{
			Adcs = new AdcSettings[0];
			Dacs = new DacSettings[0];
		}

		#region IHasAdcSettings...

		/// <summary>
		/// The settings for the ADCs.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public AdcSettings[] Adcs { get; set; }

		#endregion IHasAdcSettings...

		#region IHasDacSettings...

		/// <summary>
		/// The settings for the DACs.
		/// </summary>
		[ProtoMember(2)]
		[DataMember]
		public DacSettings[] Dacs { get; set; }

		#endregion IHasDacSettings...
	}
}
