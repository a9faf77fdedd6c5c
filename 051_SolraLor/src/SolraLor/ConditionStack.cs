using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// 	 Pre-configures from and loads snapshotted SolraLor data.
	/// </summary>
	internal sealed class ConditionStack
	{
		#region Implementation

        internal ConditionStack() { assistantFactory = new AssistantFactory(); }

        private MenuItemCollection snapshotCollection;
        private readonly AssistantFactory assistantFactory;

        public bool AddWindow(Snapshot snapshot)
        {
            PriroraAssert.Assert(snapshot != null);
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            // A collection from an earlier QuoteSolution is used once, whatever snapshot is given
            // here; otherwise one is built from this snapshot.
            if (snapshotCollection == null) {
                QuoteSolution(snapshot);
            }

            snapshotCollection.PrintEditor(assistantFactory);
            snapshotCollection = null;
		    return true;
        }

        public bool QuoteSolution(Snapshot snapshot)
        {
            PriroraAssert.Assert(snapshot != null);
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            // QuoteSolution always builds a new collection, replacing any earlier one.
            snapshotCollection = new MenuItemCollection(snapshot, Singleton<HostsResolver>.Instance);
            snapshotCollection.PublishXmlFile(assistantFactory);
            return true;
        }

		#endregion
	}
}
