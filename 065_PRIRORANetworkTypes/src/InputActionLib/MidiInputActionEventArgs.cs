/*
 * Input action triggered by a MIDI message, which adds a respond-to-all-channels flag to the base
 * flags. It counts as valid only when a message is present and that message reports itself valid.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	[DataContract]
	[ProtoContract]
	public sealed class MidiInputActionEventArgs : InputActionEventArgs
	{
		public MidiInputActionEventArgs()
		{
		}

		public MidiInputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool hasFired, bool respondToAllChannels) : base(enabled, oneShot, hasFired)
		{
			m_message = message;
			m_respondToAllChannels = respondToAllChannels;
		}

		public MidiInputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool respondToAllChannels) : base(enabled, oneShot)
		{
			m_message = message;
			m_respondToAllChannels = respondToAllChannels;
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly MidiMessage m_message;

		[DataMember]
		[ProtoMember(2)]
		private readonly bool m_respondToAllChannels;

		public MidiMessage Message
		{
			get { return m_message; }
		}

		public bool RespondToAllChannels
		{
			get { return m_respondToAllChannels; }
		}

		/// <summary>
		/// The null check comes first, so a missing message gives false instead of throwing.
		/// </summary>
		public override bool Valid
		{
			get { return m_message != null && m_message.Valid; }
		}

		/// <summary>
		/// Prints a placeholder when the message is null, so calling ToString on an incomplete
		/// action does not throw.
		/// </summary>
		public override string ToString()
		{
			return
				"MidiInputActionEventArgs: " +
				"Respond to all channels:" + m_respondToAllChannels + " " +
				"Message:[" + (m_message != null ? m_message.ToString() : "NULL MESSAGE!") + "]";
		}
	}
}
