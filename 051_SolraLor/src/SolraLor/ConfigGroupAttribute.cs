/*
 * Copies the snapshot host's name onto the registered host unless the registered host is the local
 * one. The constructor captures the registered host, the snapshot name and whether the registered
 * host ID equals the net table's local ID, so LoadAssemblyAndClearServer works only from these
 * captured values.
 */
namespace SolraLor
{
    using System;
    using System.Diagnostics;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;

    internal sealed class ConfigGroupAttribute : DisposableObject
    {
        public ConfigGroupAttribute(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            snapshotHostName = snapshottedHost.Host.Name;
            RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.LocalId);
        }
        internal static readonly TraceSource managerCache = NetManager.handlerCount;
        private Host registeredHost;
        private readonly string snapshotHostName;
        private bool RegisteredHostIsLocalHost
        {
            get { return registeredHostIsLocalHost; }
            set { registeredHostIsLocalHost = value; }
        }
        private bool registeredHostIsLocalHost;
		/// <summary>
		/// There are three outcomes: the local host is only logged and keeps its name, an equal
		/// name returns without logging, and any other name is logged and replaced. For example,
		/// registered "a" and snapshot "b" leaves the registered host named "b".
		/// </summary>
		public void LoadAssemblyAndClearServer()
		{
			if (this.RegisteredHostIsLocalHost)
			{
				ConfigGroupAttribute.managerCache.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", new object[]
				{
					this.snapshotHostName
				});
				return;
			}
			string name = this.registeredHost.Name;
			if (name == this.snapshotHostName)
			{
				return;
			}
			ConfigGroupAttribute.managerCache.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", new object[]
			{
				name,
				this.snapshotHostName
			});
			this.registeredHost.Name = this.snapshotHostName;
		}
        /// <summary>
        /// Only registeredHost is cleared, because snapshotHostName is readonly.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
			try
			{
				if (canDisposeManagedResources)
				{
					this.registeredHost = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
        }
    }
}
