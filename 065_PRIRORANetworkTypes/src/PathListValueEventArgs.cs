/*
 * Carries an ordered list of path identifiers, each a regularity plus a device number, as a
 * serializable value event. ProtoInclude tag 100 lets protobuf-net rebuild the action-bearing
 * subtype.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// This class is used in both "Initialize With Path" and "Display Xt Path IDs"
	/// </summary>
	[ProtoContract, DataContract]
	[ProtoInclude(100, typeof(ActionPathListValueEventArgs))]
	public class PathListValueEventArgs : ValueEventArgs
	{
		[ProtoContract, DataContract]
		public struct PathId
		{
			public PathId(AssignerRegularity regularity, int regular)
			{
				m_regularity = regularity;
				m_regular = regular;
			}

			[DataMember, ProtoMember(1)]
			private readonly AssignerRegularity m_regularity;

			[DataMember, ProtoMember(2)]
			private readonly int m_regular;

			public AssignerRegularity Regularity => m_regularity;

			public int Regular => m_regular;
		}

		[DataMember, ProtoMember(1)]
		private readonly List<PathId> m_pathIds;

		public PathListValueEventArgs(IEnumerable<PathId> pathIds)
		{
			// Copies the sequence into a new list, so later changes to the source don't show here;
			// a null sequence throws from ToList.
			m_pathIds = pathIds.ToList();
		}

		public PathListValueEventArgs() : this(Enumerable.Empty<PathId>())
		{
		}

		/// <summary>
		/// Returns the stored list itself, so callers can change the event's contents even though
		/// the field is readonly.
		/// </summary>
		public List<PathId> PathIds => m_pathIds;

		public override string ToString()
		{
			return base.ToString() + " " + m_pathIds.AsString(false, true, " ");
		}
	}
}
