/*
 * Input action triggered by a set of input edges, with the GpiCollection stored as the message
 * next to the base class's armed, one-shot and fired flags.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	[ProtoContract]
	[DataContract]
	public sealed class GpioInputActionEventArgs : InputActionEventArgs
	{
		public GpioInputActionEventArgs()
		{
		}

		public GpioInputActionEventArgs(GpiCollection message, bool enabled, bool oneShot, bool hasFired) : base(enabled, oneShot, hasFired)
		{
			m_message = message;
		}

		/// <summary>
		/// Without hasFired, the base leaves the fired flag false.
		/// </summary>
		public GpioInputActionEventArgs(GpiCollection message, bool enabled, bool oneShot) : base(enabled, oneShot)
		{
			m_message = message;
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly GpiCollection m_message;

		public GpiCollection Message
		{
			get
			{
				return m_message;
			}
		}
	}
}
