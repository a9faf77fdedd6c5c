using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System.Linq;
using PRIRORA.UtilsLib.Extensions;

namespace SolraLor
{
    /// <summary>
    /// Restores registrations of given <see cref="SnapshottedHost"/> objects instances.
    /// </summary>
    internal sealed class SolutionQueueMemoryResolver
    {
        // Registration to restore..
        private readonly SnapshottedHost[] snapshottedHosts;

        #region Construction

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        /// <param name="snapshottedHosts">Snapshotted hosts to restore.</param>
        public SolutionQueueMemoryResolver(SnapshottedHost[] snapshottedHosts)
        {
            // The array is kept by reference, not copied, so later changes to it show in every
            // step below.
            this.snapshottedHosts = snapshottedHosts;
        }

        #endregion

        #region Public

        /// <summary>
        /// Resumes registrar objects state.
        /// </summary>
        /// <param name="hostsMaintainer">Hosts maintainer localized service.</param>
        /// <param name="domainsManager">Domains manager singleton object.</param>
        /// <param name="netTable">Net table singleton object.</param>
        public void JoinDirectory(IconResolverMemoryResolver hostsMaintainer, DomainsManager domainsManager, NetTable netTable)
        {
            // Resolve the specific Hosts default maintainer of the registrar service..
            hostsMaintainer.ExtractComponent(this.snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
        }

        /// <summary>
        /// Only the unresolved hosts are registered here; the registerer filters them and is
        /// disposed as soon as it finishes.
        /// </summary>
        public void LoadEditor(DomainsManager domainsManager)
        {
            using (StreamFactoryMemoryResolver unresolvedHostsRegisterer = new StreamFactoryMemoryResolver(this.snapshottedHosts))
            {
                unresolvedHostsRegisterer.ExtractTextFileAndJoinDirectory(domainsManager);
            }
        }

        /// <summary>
        /// Resolve
        /// </summary>
        /// <param name="domainsManager">Domains manager service.</param>
        /// <param name="netTable">Net table service.</param>
        public void CopyResource(DomainsManager domainsManager, NetTable netTable)
        {
            // Both helpers are disposed in reverse order, processor first, when the block exits,
            // even on exception.
            using (PageCollectionMemoryResolver registrationsManager = this.snapshottedHosts.JoinDirectory(domainsManager))
            using (AssistantMemoryResolver registrationSessionProcessor = new AssistantMemoryResolver(netTable, registrationsManager))
            {
                registrationSessionProcessor.CleanPackageAndJoinDirectory();
            }
        }

        #endregion

        #region Private
        #endregion
    }
}
