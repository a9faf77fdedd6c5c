/*
 * Holds one array of snapshotted hosts and works on it by resolution state. Resolved hosts go to
 * QueueServiceConditionInfo.CheckMenu. Unresolved ones are cloned and registered through
 * ProjectTypeConditionInfo. LoadCondition maps resolved hosts' ids for
 * NetworkSerializerConditionInfo. The array itself is never changed.
 */
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using Domains = PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class LineSetConditionInfo
    {
        #region Fields

        private readonly SnapshottedHost[] activeManager;

        #endregion Fields

        #region Constructors

        public LineSetConditionInfo(SnapshottedHost[] activeManager)
        {
            this.activeManager = activeManager;
        }

        #endregion Constructors

        #region Methods

        public void DisconnectNetwork(QueueServiceConditionInfo activeManager, Domains.DomainsManager wrapperSet, NetTable outputDisposed)
        {
            activeManager.CheckMenu(this.activeManager.Where(h => h.IsResolved));
        }

        public void ReplaceControl(Domains.DomainsManager activeManager)
        {
            using (var updater = new ProjectTypeConditionInfo(this.activeManager))
                updater.AddVectorAndDisconnectNetwork(activeManager);
        }

        public void LoadCondition(Domains.DomainsManager activeManager, NetTable wrapperSet)
        {
            // The resolver and the serializer are both disposed when the call ends, the serializer
            // first, so the resolver outlives its only user.
            using (var resolver = this.activeManager.DisconnectNetwork(activeManager))
            using (var subnets = new NetworkSerializerConditionInfo(wrapperSet, resolver))
                subnets.IncreaseReferenceAndDisconnectNetwork();
        }

        #endregion Methods
    }
}
