/*
 * Defines a device component keyed by the ProtectMode parameter, which raises containerCollection
 * each time its last received state changes. It also defines a task runner that waits for protect
 * mode to reach a desired value. The runner subscribes to that event and caches the component's
 * boolean state. Its task polls the cached value every 100 ms until it matches or cancellation is
 * requested.
 */
namespace DanteUpdateServer
{
    using System;

    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;

    internal sealed class TreeNodeSerializer : IxsaRioComponent
    {
        public TreeNodeSerializer()
            : base(
                currentCancel,
                new VersionedActionHistory(DeviceParameterId.Command.GetVersionedActions()))
        {
        }

        /// <summary>
        /// The same id is passed to the base constructor and listed by
        /// ActionInfo.RequiredComponentIds.
        /// </summary>
        public static readonly ComponentId currentCancel = new(ParameterId.ProtectMode);

        /// <summary>
        /// Ignores the state and its source, fires the event for every change, and always reports
        /// it as handled. Subscribers read the value back with GetLastReceivedState.
        /// </summary>
        protected override bool HandleLastReceivedStateChanged(object? state, bool isStateFromBulkStatus)
        {
            this.OnStateChanged();
            return true;
        }

        public event EventHandler? containerCollection;

        private void OnStateChanged()
        {
            this.containerCollection?.Invoke(this, EventArgs.Empty);
        }
    }

    internal sealed class AddinConverter : PRIRORA.UtilsLib.TaskRunner<bool>
    {
        private readonly bool desiredStatus;
        private bool currentStatus;

        public AddinConverter(TreeNodeSerializer protectModeComponent, bool desiredProtectModeStatus)
            : base("DanteUpdateServer.Communication.DeviceProtectMode")
        {
            this.desiredStatus = desiredProtectModeStatus;
            protectModeComponent.containerCollection += this.OnProtectModeChanged;
            // Reading the current state up front lets the task finish at once if protect mode
            // already has the desired value.
            protectModeComponent.GetLastReceivedState(out this.currentStatus);
        }

        /// <summary>
        /// Returns true once the cached status matches, or false after cancellation. Because it
        /// checks every 100 ms, it can take up to about 100 ms to notice either.
        /// </summary>
        protected override bool TaskCallback()
        {
            while (!this.Cancellation.IsCancellationRequested)
            {
                if (this.currentStatus == this.desiredStatus)
                {
                    return true;
                }

                System.Threading.Thread.Sleep(100);
            }

            return false;
        }

        private void OnProtectModeChanged(object protectModeUpdater, EventArgs args)
        {
            // The cast holds because OnStateChanged always passes the component itself as sender.
            var protector = (TreeNodeSerializer)protectModeUpdater;
            protector.GetLastReceivedState(out this.currentStatus);
        }
    }
}
