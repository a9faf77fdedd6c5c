using System;
using System.Diagnostics;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Class used to update the name of the registered host.
	/// </summary>
	/// <remarks>
	/// The host name is the only property that is synchronised here, and the name of the local host is never changed.
	/// This class is made use of by <see cref="RegisteredHostPopulator"/> when configuration is restored from a snapshot.
	/// </remarks>
	internal sealed class RegisteredHostNameSynchroniser : DisposableObject
	{
		#region Class Data

		/// <summary>
		/// Cleared on disposal, so Execute must not be called after the instance is disposed.
		/// </summary>
		private Host RegisteredHost;
		private readonly string NewLocalHostName;
		private bool registeredHostIsLocalHost;
		internal static readonly TraceSource trace = NetManager.currentKeywords;

		#endregion

		#region Construction

		/// <summary>
		/// Initialises a new <see cref="RegisteredHostNameSynchroniser"/> instance.
		/// </summary>
		/// <param name="snapshottedHost">Instance of the snapshotted host.</param>
		/// <param name="netTable">The <see cref="NetTable"/> instance.</param>
		public RegisteredHostNameSynchroniser([NotNull] SnapshottedHost snapshottedHost, [NotNull] NetTable netTable)
		{
			this.RegisteredHost = snapshottedHost.RegisteredHost;
			// Despite its name this holds the snapshotted name of whichever host is being
			// synchronised, local or not.
			this.NewLocalHostName = snapshottedHost.Host.Name;
			// Worked out once here, so later changes to the local ID are not seen by Execute.
			this.RegisteredHostIsLocalHost = this.RegisteredHost.Address.HostID.Equals(netTable.LocalId);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether the host is the local host.
		/// </summary>
		/// <value>
		/// <c>true</c> if registered host is localhost; otherwise, <c>false</c>.
		/// </value>
		private bool RegisteredHostIsLocalHost
		{
			get => this.registeredHostIsLocalHost;
			set => this.registeredHostIsLocalHost = value;
		}

		#endregion

		#region Main Method

		/// <summary>
		/// Performs the update.
		/// </summary>
		public void Execute()
		{
			// The name of the local host is not updated here.
			if (this.RegisteredHostIsLocalHost)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", this.NewLocalHostName);
				return;
			}

			var oldName = this.RegisteredHost.Name;
			// Skips the assignment and trace when the name already matches, so a repeat restore
			// has no effect.
			if (oldName == this.NewLocalHostName)
				return;

			trace.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", oldName, this.NewLocalHostName);
			this.RegisteredHost.Name = this.NewLocalHostName;
		}

		#endregion

		#region Disposal

		/// <summary>
		/// Releases managed resources.
		/// </summary>
		/// <param name="canDisposeManagedResources">If <c>true</c>, managed resources can be disposed.  If <c>false</c>, managed resources
		/// 	should not be accessed as they may have already been disposed.</param>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
					this.RegisteredHost = null;
			}
			finally { base.Dispose(canDisposeManagedResources); }
		}

		#endregion
	}
}
