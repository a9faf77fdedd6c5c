/*
 * Abstract base for MIDI, GPIO and event output actions. It holds three flags (Armed, OneShot and
 * HasFired) as wire fields 1 to 3, and subtypes are registered at protobuf tags 100 to 102 and as
 * known types. Subclasses pass their enabled argument in as armed, so Armed reflects it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[ProtoContract]
	[ProtoInclude(100, typeof(MidiOutputActionEventArgs))]
	[ProtoInclude(101, typeof(GpioOutputActionEventArgs))]
	[ProtoInclude(102, typeof(EventOutputActionEventArgs))]
	[DataContract]
	[KnownType(typeof(GpioOutputActionEventArgs))]
	[KnownType(typeof(MidiOutputActionEventArgs))]
	[KnownType(typeof(EventOutputActionEventArgs))]
	public abstract class OutputActionEventArgs
	{
		[ProtoMember(1), DataMember]
		private bool m_armed;

		[ProtoMember(2), DataMember]
		private bool m_oneShot;

		[ProtoMember(3), DataMember]
		private bool m_hasFired;

		protected OutputActionEventArgs()
		{}

		/// <summary>
		/// Chains to the two-flag constructor first, so both paths set the armed and one-shot flags
		/// the same way.
		/// </summary>
		protected OutputActionEventArgs(bool armed, bool oneShot, bool hasFired) : this(armed, oneShot)
		{
			m_hasFired = hasFired;
		}

		/// <summary>
		/// Leaves HasFired at its default of false.
		/// </summary>
		protected OutputActionEventArgs(bool armed, bool oneShot)
		{
			m_armed = armed;
			m_oneShot = oneShot;
		}

		public bool Armed
		{
			get { return m_armed; }
		}

		public bool OneShot
		{
			get { return m_oneShot; }
		}

		public bool HasFired
		{
			get { return m_hasFired; }
		}

		/// <summary>
		/// True here. MidiOutputActionEventArgs overrides it to check its message.
		/// </summary>
		public virtual bool Valid
		{
			get { return true; }
		}
	}
}
