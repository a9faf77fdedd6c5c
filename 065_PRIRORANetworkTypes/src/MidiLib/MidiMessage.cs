using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes.MidiLib
{
	/// <summary>
	/// A MIDI channel message: command, channel (0 to 15) and its two data bytes. Input actions
	/// match incoming messages against it; output actions send it.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MidiMessage : IInputActionData, IOutputActionData
	{
		/// <summary>
		/// The command of a channel message; the value is its status nibble.
		/// </summary>
		public enum Command : byte
		{
			NoteOff = 0x80,

			NoteOn = 0x90,

			ProgramChange = 0xC0
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly Command m_command;

		[DataMember]
		[ProtoMember(2)]
		private readonly byte m_channel;

		[DataMember]
		[ProtoMember(3)]
		private readonly byte m_data1;

		[DataMember]
		[ProtoMember(4)]
		private readonly byte m_data2;

		/// <summary>
		/// Parameterless constructor for the serializers.
		/// </summary>
		private MidiMessage()
		{
		}

		public MidiMessage(Command command, byte channel, byte data1, byte data2)
		{
			m_command = command;
			m_channel = channel;
			m_data1 = data1;
			m_data2 = data2;
		}

		/// <summary>
		/// A known command, a channel below 16 and data bytes below 128.
		/// </summary>
		public bool Valid
		{
			get { return Enum.IsDefined(typeof(Command), m_command) && m_channel < 16 && m_data1 < 0x80 && m_data2 < 0x80; }
		}

		/// <summary>
		/// The note or program number.
		/// </summary>
		public IEnumerable<int> Numbers
		{
			get { yield return m_data1; }
		}

		/// <summary>
		/// True if the other message has the same command and data, whatever its channel.
		/// </summary>
		public bool SameMessageAnyChannel(MidiMessage other)
		{
			return other != null && CompareContent(this, other) == 0;
		}

		/// <summary>
		/// Orders on command, channel, then the data bytes; a null or non-MidiMessage argument sorts
		/// first.
		/// </summary>
		public int CompareTo(object obj)
		{
			MidiMessage other = obj as MidiMessage;
			if (other == null)
			{
				return 1;
			}
			int result = m_command.CompareTo(other.m_command);
			if (result != 0)
			{
				return result;
			}
			result = m_channel.CompareTo(other.m_channel);
			return result != 0 ? result : CompareContent(this, other);
		}

		private static int CompareContent(MidiMessage left, MidiMessage right)
		{
			int result = left.m_command.CompareTo(right.m_command);
			if (result != 0)
			{
				return result;
			}
			result = left.m_data1.CompareTo(right.m_data1);
			return result != 0 ? result : left.m_data2.CompareTo(right.m_data2);
		}

		public override bool Equals(object obj)
		{
			return obj is MidiMessage && CompareTo(obj) == 0;
		}

		public override int GetHashCode()
		{
			return ((int)m_command << 24) | (m_channel << 16) | (m_data1 << 8) | m_data2;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} Ch:{1} {2} {3}", m_command, m_channel + 1, m_data1, m_data2);
		}
	}
}
