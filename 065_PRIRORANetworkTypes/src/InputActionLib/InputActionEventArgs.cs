/*
 * Abstract base for input actions that holds the armed, one-shot and has-fired flags under tags 1
 * to 3. Each subclass registered by ProtoInclude is written as its own nested message, so its tag
 * 1 does not clash with these.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	[DataContract]
	[ProtoContract]
	[KnownType(typeof(GpioInputActionEventArgs))]
	[KnownType(typeof(MidiInputActionEventArgs))]
	[KnownType(typeof(TimecodeInputActionEventArgs))]
	[KnownType(typeof(EventInputActionEventArgs))]
	[ProtoInclude(100, typeof(TimecodeInputActionEventArgs))]
	[ProtoInclude(101, typeof(MidiInputActionEventArgs))]
	[ProtoInclude(102, typeof(GpioInputActionEventArgs))]
	[ProtoInclude(103, typeof(EventInputActionEventArgs))]
	public abstract class InputActionEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		private bool m_armed;

		[DataMember]
		[ProtoMember(2)]
		private bool m_oneShot;

		[DataMember]
		[ProtoMember(3)]
		private bool m_hasFired;

		protected InputActionEventArgs()
		{
		}

		/// <summary>
		/// Chains to the two-flag constructor and then sets hasFired, so the shorter overload
		/// leaves hasFired false.
		/// </summary>
		protected InputActionEventArgs(bool armed, bool oneShot, bool hasFired) : this(armed, oneShot)
		{
			m_hasFired = hasFired;
		}

		protected InputActionEventArgs(bool armed, bool oneShot)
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
		/// Defaults to true; MidiInputActionEventArgs overrides it to check its message.
		/// </summary>
		public virtual bool Valid
		{
			get { return true; }
		}
	}
}
