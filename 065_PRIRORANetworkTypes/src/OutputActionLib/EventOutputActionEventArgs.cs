/*
 * An output action that carries an EventInfo message on top of the base flags. The three-argument
 * constructor leaves the base HasFired flag false. Valid is not overridden, so it stays true
 * whatever the message.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventLib;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[DataContract, ProtoContract]
	public class EventOutputActionEventArgs : OutputActionEventArgs
	{
		[DataMember, ProtoMember(1)]
		private readonly EventInfo m_message;

		// For serialization
		private EventOutputActionEventArgs() { }

		public EventOutputActionEventArgs(EventInfo message, bool enabled, bool oneShot, bool hasFired)
			: base(enabled, oneShot, hasFired)
		{
			m_message = message;
		}

		public EventOutputActionEventArgs(EventInfo message, bool enabled, bool oneShot)
			: base(enabled, oneShot)
		{
			m_message = message;
		}

		public EventInfo Message
		{
			get { return m_message; }
		}
	}
}
