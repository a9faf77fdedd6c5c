/*
 * Turns requests for global transmit buffering, from any number of imported requesters, into start
 * and stop calls on every registered device. The constructor subscribes to each requester's
 * state-change event. Each event updates a shared set of active requesters under a lock. Device
 * buffering changes only when that set goes from empty to non-empty or back. The factory passes
 * itself to each device buffer on both start and stop.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.WelveZo.Device
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TemplateFactory : ServerBootstrapComponent
    {
        [ImportingConstructor]
        private TemplateFactory([ImportMany] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)
        {
            foreach (IRequestsGlobalPriroraConMonTxBuffering requester in requesters)
                requester.RequestedStateChanged += OnRequestedStateChanged;
        }

        /// <summary>
        /// Holds the requesters currently asking for buffering. It is also the lock, so a
        /// membership change and the device sweep it triggers happen together.
        /// </summary>
        private readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> activeRequesters =
            new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();

        private System.Action<IxsaRio>
            GetBufferingAction(bool startBuffering)
        {
            return startBuffering
                ? new System.Action<IxsaRio>(StartBuffering)
                : new System.Action<IxsaRio>(StopBuffering);
        }

        private void
            UpdateRequester(
                IRequestsGlobalPriroraConMonTxBuffering requester)
        {
            lock (this.activeRequesters)
            {
                // Buffering is on exactly when the set is non-empty, so it is read before the
                // change.
                bool wasBuffering = this.activeRequesters.Count != 0;
                if (requester.RequestedState)
                {
                    // Add or Remove returns false for a repeated notification, and the method then
                    // returns without touching devices.
                    if (!this.activeRequesters.Add(requester))
                        return;
                }
                else if (!this.activeRequesters.Remove(requester))
                    return;
                bool isBuffering = this.activeRequesters.Count != 0;
                // Only transitions matter: a second requester taking the count from 1 to 2 leaves
                // devices alone, while the first taking it from 0 to 1 starts buffering.
                if (wasBuffering == isBuffering)
                    return;
                System.Action<IxsaRio> action = GetBufferingAction(isBuffering);
                foreach (IxsaRio device in DeviceRegistry.Instance.AllDevices)
                    action(device);
            }
        }

        private void
            OnRequestedStateChanged(
                object sender,
                System.EventArgs e)
        {
            // The sender is cast directly, so a sender of another type throws
            // InvalidCastException.
            UpdateRequester((IRequestsGlobalPriroraConMonTxBuffering) sender);
        }

        private void
            StartBuffering(
                IxsaRio device)
        {
            device.TxBuffer.StartBuffering(this);
        }

        private void
            StopBuffering(
                IxsaRio
                    device)
        {
            // The same factory instance is passed here as in StartBuffering.
            device.TxBuffer.StopBuffering(this);
        }
    }
}
