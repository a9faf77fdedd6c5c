/*
 * A command that carries one one-shot flag. The parameterless constructor, used by serializers,
 * leaves that flag false.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[DataContract, ProtoContract]
	public class OutputActionCmdDataSetOneShot : OutputActionCmdData
	{
		[ProtoMember(1), DataMember]
		private readonly bool m_oneShot;

		public OutputActionCmdDataSetOneShot(bool oneShot)
		{
			m_oneShot = oneShot;
		}

		public OutputActionCmdDataSetOneShot()
		{}

		public bool OneShot
		{
			get { return m_oneShot; }
		}
	}
}
