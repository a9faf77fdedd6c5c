/*
 * A set command that carries a complete OutputActionEventArgs. The action's concrete subtype
 * travels through that base type's own ProtoInclude and KnownType lists.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	[DataContract, ProtoContract]
	public class OutputActionCmdDataSet : OutputActionCmdData
	{
		[DataMember, ProtoMember(1)]
		private readonly OutputActionEventArgs m_outputAction;

		public OutputActionCmdDataSet(OutputActionEventArgs outputAction)
		{
			m_outputAction = outputAction;
		}

		/// <summary>
		/// Used for deserialization, and it leaves the action null.
		/// </summary>
		public OutputActionCmdDataSet()
		{}

		public OutputActionEventArgs OutputAction
		{
			get { return m_outputAction; }
		}
	}
}
