/*
 * Runs snapshot loading in two phases through one TemplateQueueConditionInfo kept between calls.
 * CheckMenu creates it and pre-configures; FormatLine finishes loading with it and then discards
 * it. Both phases report success unconditionally.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class StoreServiceConditionInfo
    {
        #region Fields

        private TemplateQueueConditionInfo activeManager;

        [Import]
        private RegistrySettingsConditionInfo wrapperSet;

        [Import]
        private HostsResolver outputDisposed;

        [Import]
        private QueueServiceConditionInfo optionsCollection;

        #endregion Fields

        #region Methods

        public bool FormatLine(Snapshot activeManager)
        {
            Snapshotter.Trace.TraceEventAlways(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            // When no pre-configuration is pending, this snapshot is pre-configured first. A
            // pending one from an earlier CheckMenu call is used as is, even if it came from a
            // different snapshot.
            if(this.activeManager == null)
                this.CheckMenu(activeManager);

            this.activeManager.FormatLine(this.wrapperSet, this.optionsCollection);
            this.activeManager = null;
			
			return true;
        }

        public bool CheckMenu(Snapshot activeManager)
        {
            Snapshotter.Trace.TraceEventAlways(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            this.activeManager = new TemplateQueueConditionInfo(activeManager, outputDisposed);
            this.activeManager.CheckMenu(this.wrapperSet, this.optionsCollection);

			// never fail loading part of a snapshot
			return true;
        }

        #endregion Methods
    }
}
