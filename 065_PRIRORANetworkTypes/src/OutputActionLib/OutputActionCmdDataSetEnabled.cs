/*
 * A command that carries one enabled flag. The parameterless constructor, used by serializers,
 * leaves that flag false.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[ProtoContract, DataContract]
	public class OutputActionCmdDataSetEnabled : OutputActionCmdData
	{
		[ProtoMember(1), DataMember]
		private readonly bool m_enabled;

		public OutputActionCmdDataSetEnabled(bool enabled)
		{
			m_enabled = enabled;
		}

		public OutputActionCmdDataSetEnabled()
		{}

		public bool Enabled
		{
			get { return m_enabled; }
		}
	}
}
