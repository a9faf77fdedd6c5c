/*
 * Command that carries a complete input action. The field is declared as the abstract
 * InputActionEventArgs, whose known types and include tags let any of its subclasses travel in it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// Input action command data for set
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class InputActionCmdDataSet : InputActionCmdData
	{
		public InputActionCmdDataSet(InputActionEventArgs inputAction)
		{
			m_inputAction = inputAction;
		}

		public InputActionCmdDataSet()
		{
		}

		[DataMember]
		[ProtoMember(1)]
		private readonly InputActionEventArgs m_inputAction;

		public InputActionEventArgs InputAction
		{
			get { return m_inputAction; }
		}
	}
}
