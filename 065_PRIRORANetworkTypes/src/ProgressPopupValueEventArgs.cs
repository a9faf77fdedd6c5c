/*
 * Carries the state of a progress display as a serializable value event: whether an update is
 * running, a message and a percentage.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract, DataContract]
	public class ProgressPopupValueEventArgs : ValueEventArgs
	{
		#region Constructors

		public ProgressPopupValueEventArgs(
			bool updateInProgress,
			string message,
			int percentageProgress)
		{
			UpdateInProgress = updateInProgress;
			Message = message;
			PercentageProgress = percentageProgress;
		}

		/// <summary>
		/// Should only be used by Google Proto Buffers
		/// </summary>
		public ProgressPopupValueEventArgs()
		{
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// These setters are public, so the values can change after construction;
		/// PercentageProgress is stored without any range check.
		/// </summary>
		[DataMember, ProtoMember(1)]
		public bool UpdateInProgress { get; set; }

		[DataMember, ProtoMember(2)]
		public string Message { get; set; }

		[DataMember, ProtoMember(3)]
		public int PercentageProgress { get; set; }

		#endregion Properties
	}
}
