/*
 * Brings the name of a registered host in line with the name held for it in a snapshot entry. The
 * constructor reads both names and decides once whether the host is the local machine.
 * ViewActionAndAddCommand then renames the registered host unless it is local or already has that
 * name. Disposal drops the reference to the host, so the rename must not be called afterwards.
 */
using System;
using System.Diagnostics;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class IconProviderDriveConverter : DisposableObject
    {
        #region Construction

        public IconProviderDriveConverter(
            SnapshottedHost snapshottedHost,
            NetTable netTable)
        {
            m_host                  = snapshottedHost.RegisteredHost;
            m_hostName              = snapshottedHost.Host.Name;
            // Compared only here, so later changes to the table's local id do not affect this
            // instance.
            IsSpecifyingLocalMachin = m_host.Address.HostID.Equals(netTable.LocalId);
        }

        #endregion

        #region Properties

        private static TraceSource TraceSource => NetManager.nameToken;

        private Boolean IsSpecifyingLocalMachin
        {
            get => m_isSpecifyingLocalMachine;
            set => m_isSpecifyingLocalMachine = value;
        }

        #endregion
        #region Methods

        public void ViewActionAndAddCommand()
        {
            // The local host's name is never overwritten from a snapshot; the skip is logged at
            // Information level.
            if (IsSpecifyingLocalMachin)
            {
                TraceSource.TraceEvent(
                                      TraceEventType.Information,
                                      0,
                                      @"Not updating name of local host to ""{0}"".",
                                      m_hostName);

                return;
            }

            var oldName = m_host.Name;

            // Example: a registered name "a" and a snapshot name "a" return here with no log,
            // while "a" against "b" logs the change and sets the name to "b".
            if (oldName == m_hostName)
            {
                return;
            }

            TraceSource.TraceEvent(
                                  TraceEventType.Information,
                                  0,
                                  @"Updating name of ""{0}"" to {1}",
                                  oldName, m_hostName);

            m_host.Name = m_hostName;
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Owned managed resources.
                    m_host = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion

        #region Fields

        private Host m_host;
        private readonly string m_hostName;
        private bool m_isSpecifyingLocalMachine;

        #endregion
    }
}
