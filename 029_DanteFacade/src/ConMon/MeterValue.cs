namespace DanteFacade.ConMon
{
	/// <summary>The level of one channel of a metering message, in decibels below full scale, and whether it overloaded.</summary>
	public struct MeterValue
	{
		public MeterValue(float valueDecibels, bool overloadFlag)
		{
			ValueDecibels = valueDecibels;
			OverloadFlag = overloadFlag;
		}

		/// <summary>
		/// A peak byte of the metering message body: the channel's peak in whole decibels below full
		/// scale; 0, a peak at full scale, is a clipped signal.
		/// </summary>
		public static MeterValue FromPeak(byte peak)
		{
			return new MeterValue(-peak, peak == 0);
		}

		public float ValueDecibels { get; }

		public bool OverloadFlag { get; }

		public override string ToString()
		{
			return ValueDecibels + " dB" + (OverloadFlag ? " (overload)" : "");
		}
	}
}
