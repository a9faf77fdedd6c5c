/*
 * An output action that carries a GpoCollection on top of the base flags. Its public parameterless
 * constructor leaves the collection null. The three-argument constructor leaves HasFired false,
 * and Valid is inherited as always true.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[ProtoContract, DataContract]
	public class GpioOutputActionEventArgs : OutputActionEventArgs
	{
		[ProtoMember(1), DataMember] 
		private readonly GpoCollection m_message;

		public GpioOutputActionEventArgs()
		{ }

		public GpioOutputActionEventArgs(GpoCollection message, bool enabled, bool oneShot, bool hasFired) : base(enabled, oneShot, hasFired)
		{
			m_message = message;
		}

		public GpioOutputActionEventArgs(GpoCollection message, bool enabled, bool oneShot) : base(enabled, oneShot)
		{
			m_message = message;
		}

		public GpoCollection Message
		{
			get { return m_message; }
		}
	}
}
