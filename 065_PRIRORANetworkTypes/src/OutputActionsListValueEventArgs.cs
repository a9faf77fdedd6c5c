/*
 * Bundles everything about one cue, known by a number, into one serializable value event: its
 * output actions, an array of routing identifiers and a list of fire points. Output actions are
 * kept in a dictionary keyed by their position in the list passed in, so null entries are dropped
 * without shifting the others.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <inheritdoc />
	/// <summary>
	/// This class provides an output actions list event to provide frontend with
	/// a list of all output actions
	/// </summary>
	[ProtoContract, DataContract]
	public class OutputActionsListValueEventArgs : ValueEventArgs
	{
		public const int UnconfiguredRoutingUid = -1;

		#region Constructors

		public OutputActionsListValueEventArgs(int cueUniqueId, List<OutputActionLib.OutputActionEventArgs> outputActions, int[] routingUids, List<CueOutputActionFirePoint> outputActionFirePoints)
		{
			m_cueUniqueId = cueUniqueId;
			m_outputActions = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();
			// Example: the list [a, null, c] yields keys 0 and 2, so readers must look actions up
			// by key rather than count from zero.
			for (int i = 0; i < outputActions.Count; i++)
			{
				var outputAction = outputActions[i];
				if (outputAction != null)
				{
					m_outputActions.Add(i, outputAction);
				}
			}
			// The array and the list are stored by reference, not copied.
			m_routingUids = routingUids;
			m_outputActionFirePoints = outputActionFirePoints;
		}

		/// <summary>
		/// Starts with empty collections so the properties are non-null before a serializer fills
		/// them.
		/// </summary>
		public OutputActionsListValueEventArgs()
		{
			m_outputActions = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();
			m_routingUids = new int[] { };
			m_outputActionFirePoints = new List<CueOutputActionFirePoint>();
		}

		#endregion Constructors

		#region Properties

		[DataMember, ProtoMember(1)]
		private int m_cueUniqueId;

		public int CueUniqueId => m_cueUniqueId;

		[DataMember, ProtoMember(2)]
		private Dictionary<int, OutputActionLib.OutputActionEventArgs> m_outputActions;

		public Dictionary<int, OutputActionLib.OutputActionEventArgs> OutputActions => m_outputActions;

		[DataMember, ProtoMember(3)]
		private readonly int[] m_routingUids;

		public int[] RoutingUids => m_routingUids;

		[DataMember, ProtoMember(4)]
		private List<CueOutputActionFirePoint> m_outputActionFirePoints;

		public List<CueOutputActionFirePoint> OutputActionFirePoints => m_outputActionFirePoints;

		#endregion Properties
	}
}
