/*
 * Turns transmit buffering on or off for all devices in the registry, depending on whether any
 * requester currently asks for it. The constructor subscribes to every requester's state-change
 * event. Each event passes its sender to UpdateRequest, which tracks active requesters in a locked
 * set and acts only when the set changes between empty and non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.WelveZo.Device
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class GlobalTxBufferingActivator : ServerBootstrapComponent
    {
        [ImportingConstructor]
        GlobalTxBufferingActivator([ImportMany] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)
        {
            foreach (var requestsGlobalPriroraConMonTxBuffering in requesters)
            {
                requestsGlobalPriroraConMonTxBuffering.RequestedStateChanged += OnRequestedStateChanged;
            }
        }

        /// <summary>
        /// Maps the new global state to a per-device action: true gives StartBuffering and false
        /// gives StopBuffering.
        /// </summary>
        private Action<IxsaRio> GetBufferingAction(bool isBuffering)
        {
            return isBuffering ? (Action<IxsaRio>)StartBuffering : StopBuffering;
        }

        private void UpdateRequest(IRequestsGlobalPriroraConMonTxBuffering requester)
        {
            lock (activeRequesters)
            {
                // Read inside the lock, before the set changes, so it can be compared with the
                // count after the change.
                var wasBuffering = activeRequesters.Count > 0;
                if (requester.RequestedState)
                {
                    // A repeated true from the same requester leaves the set unchanged, so devices
                    // are not touched again.
                    if (!activeRequesters.Add(requester))
                        return; //already registered
                }
                else
                {
                    if (!activeRequesters.Remove(requester))
                        return; //not registered
                }

                var isBuffering = activeRequesters.Count > 0;
                // Only the empty/non-empty edge matters: going from two requesters to one keeps
                // buffering on, and no device call is made.
                if (wasBuffering == isBuffering) return;

                var bufferingAction = GetBufferingAction(isBuffering);
                // Runs while the lock is held, so a start and a stop for all devices cannot
                // interleave.
                foreach (var ixsaRio in DeviceRegistry.Instance.AllDevices)
                {
                    bufferingAction(ixsaRio);
                }
            }
        }

        readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> activeRequesters = new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();

        void OnRequestedStateChanged(object sender, EventArgs e)
        {
            UpdateRequest((IRequestsGlobalPriroraConMonTxBuffering)sender);
        }

        private void StartBuffering(IxsaRio device)
        {
            // This activator is passed as the buffering owner, and the matching StopBuffering
            // passes the same instance.
            device.TxBuffer.StartBuffering(this);
        }

        private void StopBuffering(IxsaRio device)
        {
            device.TxBuffer.StopBuffering(this);
        }
    }
}
