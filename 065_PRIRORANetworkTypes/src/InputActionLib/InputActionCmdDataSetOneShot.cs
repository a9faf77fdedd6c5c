/*
 * Command that carries a single OneShot flag, which is false when built with the parameterless
 * constructor or when serialized data lacks the field.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// Input action command data for one shot
	/// </summary>
	[ProtoContract]
	[DataContract]
	public class InputActionCmdDataSetOneShot : InputActionCmdData
	{
		public InputActionCmdDataSetOneShot(bool oneShot)
		{
			m_oneShot = oneShot;
		}

		public InputActionCmdDataSetOneShot()
		{
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly bool m_oneShot;

		public bool OneShot
		{
			get { return m_oneShot; }
		}
	}
}
