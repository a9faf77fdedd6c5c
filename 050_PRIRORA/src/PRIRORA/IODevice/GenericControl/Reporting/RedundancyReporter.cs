/*
 * Watches one redundant component and turns changes in its redundancy state into trace entries and
 * status-bar messages. On each RedundancyChanged event it reads the component's current Redundancy
 * and compares it with the last processed value. It reports when redundancy is enabled or disabled
 * and when the component becomes active, then stores the new value as the baseline. The first
 * event only records the baseline without reporting. Hardware objects that are not fitted are
 * never reported on, though their state is still recorded.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;

namespace PRIRORA.IODevice.GenericControl.Reporting
{
    /// <summary>
    /// Reports device redundancy status to the platform. Expects to be created for each object supporting redundancy.
    /// </summary>
    public sealed class RedundancyReporter
    {
        private static readonly TraceSource trace = new SeverityTraceSource(
            "BulkIO.GenericControl.Reporting.RedundancyReporter");

        private readonly IHasRedundancy redundantComponent;

        /// <summary>
        /// Stays null until the first event; afterwards it holds the baseline that both report
        /// methods compare against.
        /// </summary>
        private Redundancy? lastSeenRedundancy;

        public RedundancyReporter(IHasRedundancy redundantComponent)
        {
            this.redundantComponent = redundantComponent;
            this.redundantComponent.RedundancyChanged += OnRedundancyChanged;
        }

        private Redundancy? LastProcessedRedundancy
        {
            get { return lastSeenRedundancy; }
            set { lastSeenRedundancy = value; }
        }

        private string ComponentName
        {
            get { return redundantComponent.UserFriendlyName; }
        }

        private bool ShouldReport
        {
            get
            {
                // The first event has no baseline, so it is recorded but not reported.
                if (!LastProcessedRedundancy.HasValue)
                {
                    return false;
                }

                var hardwareObject = redundantComponent as HardwareObject;
                if (hardwareObject != null && !hardwareObject.IsFitted)
                {
                    return false;
                }

                return true;
            }
        }

        private void ProcessRedundancy()
        {
            Redundancy redundancy = redundantComponent.Redundancy;
            // Both report methods read the previous value, so the baseline must be updated only
            // after they run.
            if (ShouldReport)
            {
                ReportEnabledChange(redundancy);
                ReportActivation(redundancy);
            }

            // The baseline is stored even when reporting is skipped, so an unfitted component
            // still keeps its state current.
            LastProcessedRedundancy = redundancy;
        }

        private void ReportEnabledChange(Redundancy redundancy)
        {
            // Read-only redundancy never produces an enabled or disabled message.
            if (redundancy.IsReadOnly)
            {
                return;
            }

            // A message is reported only when IsEnabled differs from the previous value.
            if (LastProcessedRedundancy.HasValue)
            {
                if (LastProcessedRedundancy.Value.IsEnabled == redundancy.IsEnabled)
                {
                    return;
                }
            }

            string message = string.Format("Redundancy has been {0} on {1}.",
                redundancy.IsEnabled ? "enabled" : "disabled",
                ComponentName);
            trace.TraceEvent(TraceEventType.Information, 0, message);
            StatusBar.SendMessage(new StatusMsgEventArgs(message));
        }

        private void ReportActivation(Redundancy redundancy)
        {
            // Only states that are both enabled and active can be reported.
            if (!redundancy.IsEnabled || !redundancy.RedundancyStatus.IsActive())
            {
                return;
            }

            // If the previous state was enabled with status A and the new state is enabled and
            // active with status B, a report is made. If both IsEnabled and the status are
            // unchanged, nothing is reported. A move from disabled to enabled-and-active is
            // reported even when the status stays the same.
            if (LastProcessedRedundancy.HasValue)
            {
                if (LastProcessedRedundancy.Value.IsEnabled == redundancy.IsEnabled)
                {
                    if (LastProcessedRedundancy.Value.RedundancyStatus == redundancy.RedundancyStatus)
                    {
                        return;
                    }
                }
            }

            string message = string.Format("{0} has become the active resource in its redundant pair.",
                ComponentName);
            // Becoming active is traced and shown as a warning, not as plain information.
            trace.TraceEvent(TraceEventType.Warning, 0, message);
            StatusBar.SendMessage(new WarningMsgEventArgs(message));
        }

        private void OnRedundancyChanged(object sender, RedundancyEventArgs redundancyEventArgs)
        {
            ProcessRedundancy();
        }

    }
}
