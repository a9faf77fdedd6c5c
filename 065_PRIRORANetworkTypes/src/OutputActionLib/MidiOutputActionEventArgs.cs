/*
 * An output action that sends a MidiMessage, with a flag that says whether to send it to all
 * channels. Unlike the other output actions, it reports itself invalid when its message is missing
 * or invalid. The serializer-only constructor leaves the message null, which therefore makes Valid
 * false.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[DataContract, ProtoContract]
	public class MidiOutputActionEventArgs : OutputActionEventArgs
	{
		[DataMember, ProtoMember(1)]
		private readonly MidiMessage m_message;

		[DataMember, ProtoMember(2)]
		private readonly bool m_sendToAllChannels;

		// For serialization
		private MidiOutputActionEventArgs() { }

		public MidiOutputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool hasFired, bool sendToAllChannels)
			: base(enabled, oneShot, hasFired)
		{
			m_message = message;
			m_sendToAllChannels = sendToAllChannels;
		}

		public MidiOutputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool sendToAllChannels)
			: base(enabled, oneShot)
		{
			m_message = message;
			m_sendToAllChannels = sendToAllChannels;
		}

		public MidiMessage Message
		{
			get { return m_message; }
		}

		public bool SendToAllChannels
		{
			get { return m_sendToAllChannels; }
		}

		public override bool Valid
		{
			// Short-circuits, so a null message gives false without ever reading
			// MidiMessage.Valid.
			get { return m_message != null && m_message.Valid; }
		}

		public override string ToString()
		{

			// Prints a fixed placeholder instead of failing when the message is null.
			return "MidiOutputActionEventArgs: Send to all channels:" + m_sendToAllChannels + " Message:[" + (m_message != null ? m_message.ToString() : "NULL MESSAGE!") + "]";

		}
	}
}
