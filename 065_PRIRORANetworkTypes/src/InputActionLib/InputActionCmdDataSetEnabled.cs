/*
 * Command that carries a single Enabled flag, which is false when built with the parameterless
 * constructor or when serialized data lacks the field.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// Input action command data for enabled
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class InputActionCmdDataSetEnabled : InputActionCmdData
	{
		public InputActionCmdDataSetEnabled(bool enabled)
		{
			m_enabled = enabled;
		}

		public InputActionCmdDataSetEnabled()
		{
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly bool m_enabled;

		public bool Enabled
		{
			get { return m_enabled; }
		}
	}
}
