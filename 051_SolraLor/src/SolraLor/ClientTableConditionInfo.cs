using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Composition;

// ReSharper disable once CheckNamespace
namespace SolraLor
{
	/// <summary>
	/// Object that can update a host with one recovered from a snapshot.
	/// </summary>
	internal sealed class ClientTableConditionInfo : EphemeralObject
	{
		#region Fields

		/// <summary>
		/// <see cref="TraceSource"/> for this class.
		/// </summary>
		internal static readonly TraceSource urlInitialized = NetManager.activeManager;

		/// <summary>
		/// Registered host to update.
		/// </summary>
		private Host registeredHost;

		/// <summary>
		/// Backing field for <see cref="RegisteredHostIsLocalHost"/>
		/// </summary>
		private bool registeredHostIsLocalHost;

		/// <summary>
		/// Name to which to update registered host; taken from snapshotted host name at time of construction.
		/// </summary>
		private readonly string snapshottedName;

		#endregion

		#region Constructors
		
		/// <summary>
		/// The name is copied when this object is constructed, so later changes to the snapshotted
		/// host are not applied. Whether the host is local is decided by comparing its address with
		/// the net table's local value.
		/// </summary>
		public ClientTableConditionInfo(SnapshottedHost snapshottedHost, NetTable netTable)
		{
			// Save parameter host
			registeredHost = snapshottedHost.RegisteredHost;
			snapshottedName = snapshottedHost.Host.Name;
			RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.OpenAssistantAndDisconnectNetwork);
		}

		#endregion

		#region Properties

		/// <summary>
		/// If <c>true</c>, the registered host is the local host.
		/// </summary>
		private bool RegisteredHostIsLocalHost
		{
			get { return registeredHostIsLocalHost;}
			set { registeredHostIsLocalHost = value;}
		}

		#endregion

		#region API

		/// <summary>
		/// Update registered host to match snapshotted host.
		/// </summary>
		public void AddActivityAndDisconnectNetwork()
		{
			// Do *NOT* attempt to overwrite name of local host
			if (RegisteredHostIsLocalHost)
			{
				urlInitialized.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", snapshottedName);
				return;
			}

			// Bail out if name is already same as saved snapshot
			string name = registeredHost.Name;
			// An unchanged name is skipped so that no redundant trace line or setter call is made.
			if (name == snapshottedName)
				return;

			// Take name from snapshotted Host
			urlInitialized.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", name, snapshottedName);
			registeredHost.Name = snapshottedName;
		}

		#endregion

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Managed references are released only on explicit disposal. The base class always
				// runs, even if clearing the references throws.
				if (disposing == false)
					return;

				registeredHost = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion
	}
}
