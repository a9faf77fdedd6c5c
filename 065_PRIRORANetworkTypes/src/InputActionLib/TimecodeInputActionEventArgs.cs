/*
 * Input action triggered by a Timecode, stored beside the base class's armed, one-shot and fired
 * flags.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	[ProtoContract]
	[DataContract]
	public sealed class TimecodeInputActionEventArgs : InputActionEventArgs
	{
		public TimecodeInputActionEventArgs()
		{
		}

		public TimecodeInputActionEventArgs(Timecode timecode, bool armed, bool oneShot, bool hasFired) : base(armed, oneShot, hasFired)
		{
			m_timecode = timecode;
		}

		/// <summary>
		/// oneShot is optional and defaults to false; this overload also leaves the fired flag
		/// false.
		/// </summary>
		public TimecodeInputActionEventArgs(Timecode timecode, bool armed, bool oneShot = false) : base(armed, oneShot)
		{
			m_timecode = timecode;
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly Timecode m_timecode;

		public Timecode Timecode
		{
			get { return m_timecode; }
		}
	}
}
