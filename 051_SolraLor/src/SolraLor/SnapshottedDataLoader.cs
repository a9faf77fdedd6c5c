using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Load uses the container built by Preconfigure once; a second Load reads the snapshot
	/// passed in.
	/// </summary>
	internal sealed class SnapshottedDataLoader
	{
		// Helper instance
		private FileDesigner snapshotContainer;

		// Construction and destruction

		public SnapshottedDataLoader()
		{
		}

		// Public members

		/// <exception cref="T:System.NullReferenceException">
		///     <paramref name="snapshot" /> is <see langword="null" />
		/// </exception>
		/// <param name="snapshot"></param>
		public bool Load(Snapshot snapshot)
		{
			Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

			// The snapshot argument is used only when no container exists yet, so Load without
			// Preconfigure still works.
			if (this.snapshotContainer == null)
				this.Preconfigure(snapshot);
			this.snapshotContainer.SearchResource();
			this.snapshotContainer = null;

			return true;
		}

		/// <exception cref="T:System.NullReferenceException">
		///     <paramref name="snapshot" /> is <see langword="null" />
		/// </exception>
		public bool Preconfigure(Snapshot snapshot)
		{
			// Each call replaces any earlier container, and the next Load uses that new one.
			Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

			// Keep a reference around for the state objects to have a container to resolve entities into the snapshot
			this.snapshotContainer = new FileDesigner(snapshot, Singleton<HostsResolver>.Instance);

			// Fill the container with the snapshotted data - needed to postpone registration of parameter, mapping, and other objects that need the LOGIS domains
			this.snapshotContainer.ClearServer();

			return true;
		}
	}
}
