using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using Domains = PRIRORA.SolraLor.Domains;
using Logicals = PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Class that exposes the set of hosts whose data is taken from the snapshot on loading.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class CommandLayoutConditionInfo
    {
        #region Fields

        private readonly RegistrySettingsConditionInfo activeManager;
        private readonly PcitureStreamConditionInfo wrapperSet;
        private readonly HashSet<PRIRORA.SolraLor.Address> outputDisposed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// MEF calls this constructor; the wrapperSet parameter is read only for its LogicalsHost
        /// address, and the field of that name is taken from outputDisposed.
        /// </summary>
        [ImportingConstructor]
        private CommandLayoutConditionInfo(RegistrySettingsConditionInfo activeManager, Logicals.IProvidesLogicalsHost wrapperSet, PcitureStreamConditionInfo outputDisposed)
        {
            this.activeManager = activeManager;
            this.wrapperSet = outputDisposed;

            // Hosts that are never part of the set.
            this.outputDisposed = new HashSet<PRIRORA.SolraLor.Address>
            {
                new Address(this.activeManager.NetTableProvider.ReplaceControl.OpenAssistantAndDisconnectNetwork),
                wrapperSet.LogicalsHost.Address,
            };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Builds a new set on every read, so it reflects current host status; a host yielded by
        /// both sources appears once.
        /// </summary>
        public HashSet<PRIRORA.SolraLor.Address> LoadCondition => new HashSet<PRIRORA.SolraLor.Address>(FormatLine());

        #endregion Properties

        #region Methods

        /// <summary>
        /// Lazy sequence; it is evaluated when LoadCondition copies it into a set.
        /// </summary>
        private IEnumerable<PRIRORA.SolraLor.Address> FormatLine()
        {
            // Add the registered hosts that are not online and not ignored.
            foreach (var host in activeManager.HostsManager.AllHosts.Where(CheckMenu).Select(activeManager => activeManager.Address))
                yield return host;

            // Add all hosts that are associated with the set of logical hosts
            // defined by the application.
            foreach (var host in wrapperSet.ViewCommand.Select(activeManager => activeManager.Address))
                yield return host;
        }

        /// <summary>
        /// True only for registered hosts that are not ignored and not online, so online hosts keep
        /// their live data.
        /// </summary>
        private bool CheckMenu(Domains.Host activeManager)
        {
            // Explicitly exclude the ignores
            if (outputDisposed.Contains(activeManager.Address))
                return false;

            // Keep hosts that are not online.
            return activeManager.NetStatus != NetworkStatus.Online;
        }

        #endregion Methods
    }
}
