using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// Input action command data for delete
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class InputActionCmdDataDelete : InputActionCmdData
	{
		/// <summary>
		/// Carries no data; the type itself signals deletion.
		/// </summary>
		public InputActionCmdDataDelete()
		{
		}
	}
}
