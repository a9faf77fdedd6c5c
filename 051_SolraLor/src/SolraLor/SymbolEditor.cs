using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Loads snapshotted SolraLor data into the registered data stores.
	/// </summary>
	internal sealed class SymbolEditor
	{
		public SymbolEditor()
		{
		}


		/// <summary>
		/// Loads a snapshot into the registered SolraLor object's data stores.
		/// </summary>
		public bool AttachCondition(Snapshot snapshot)
		{
			Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0,
				"Loading snapshotted SolraLor data.");
			// A loader cached by an earlier GenerateDialog is used once and the snapshot passed in
			// is then ignored; otherwise one is cached from this snapshot.
			if (snapshotLoader == null)
			{
				GenerateDialog(snapshot);
			}
			// Relies on GenerateDialog having assigned snapshotLoader, either just above or on an
			// earlier call.
			snapshotLoader.DisableConnection();
			snapshotLoader = null;
			return true;
		}


		/// <summary>
		/// Caches a snapshot, preconfiguring all SolraLor data stores.
		/// </summary>
		public bool GenerateDialog(Snapshot snapshot)
		{
			Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0,
				"Pre-configuring from SolraLor data.");
			// Replaces any previously cached loader, so calling this again discards the earlier
			// snapshot.
			snapshotLoader = new ToolboxDictionary(snapshot, Singleton<HostsResolver>.Instance);
			snapshotLoader.ExtractActivity();
			return true;
		}


		private ToolboxDictionary snapshotLoader;
	}
}
