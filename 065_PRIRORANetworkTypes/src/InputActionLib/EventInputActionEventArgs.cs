/*
 * Input action triggered by an EventInfo message, stored alongside the armed, one-shot and fired
 * flags that the base class keeps.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	[ProtoContract]
	[DataContract]
	public class EventInputActionEventArgs : InputActionEventArgs
	{
		/// <summary>
		/// The message stays null unless deserialization fills it.
		/// </summary>
		public EventInputActionEventArgs()
		{
		}

		public EventInputActionEventArgs(EventInfo message, bool enabled, bool oneShot, bool hasFired) : base(enabled, oneShot, hasFired)
		{
			m_message = message;
		}

		/// <summary>
		/// Without hasFired, the base leaves the fired flag false.
		/// </summary>
		public EventInputActionEventArgs(EventInfo message, bool enabled, bool oneShot) : base(enabled, oneShot)
		{
			m_message = message;
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly EventInfo m_message;

		public EventInfo Message
		{
			get { return m_message; }
		}
	}
}
