/*
 * Turns the requests of all imported requesters into one global switch that is on while at least
 * one requester asks for buffering. When the set of active requesters goes from empty to
 * non-empty, every registered IxsaRio starts transmit buffering with this controller as the token.
 * When the set becomes empty again, each device stops. Changes that leave the set empty, or leave
 * it non-empty, touch no device.
 */
namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Device.TxBuffering;
    using PRIRORA.UtilsLib.Platform.Composition;
    using Action = System.Action<PRIRORA.WelveZo.Device.IxsaRio>;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class GlobalTxBufferingController : ServerBootstrapComponent
    {
        /// <summary>
        /// Requesters currently asking for buffering; a non-zero count is the global on state. The
        /// set also serves as the lock object.
        /// </summary>
        private readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> m_requesters = 
            new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();

        [ImportingConstructor]
        private GlobalTxBufferingController([ImportMany] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)
        {
            foreach (var requester in requesters)
            {
                requester.RequestedStateChanged += this.OnRequestedStateChanged;
            }
        }

        private Action SelectBufferingAction(bool startBuffering)
        {
            // Picks start or stop; the explicit Action on the first branch gives the conditional
            // expression its delegate type.
            return startBuffering ? new Action(this.OnStartBuffering) : this.OnStopBuffering;
        }

        private void OnRequestedStateChanged(IRequestsGlobalPriroraConMonTxBuffering requester)
        {
            lock (this.m_requesters)
            {
                // Measured before the change so that a transition can be detected. Example: A
                // turns on (0 to 1) and buffering starts; B turns on (1 to 2) and A turns off (2
                // to 1), and neither does anything; B turns off (1 to 0) and buffering stops.
                var wasBuffering = this.m_requesters.Count != 0;
                if (requester.RequestedState)
                {
                    // A repeated request to turn on, or a request to turn off from a requester
                    // that is not in the set, returns early without touching any device.
                    if (!this.m_requesters.Add(requester))
                    {
                        return;
                    }
                }
                else if (!this.m_requesters.Remove(requester))
                {
                    return;
                }

                bool isBuffering = this.m_requesters.Count != 0;
                if (wasBuffering == isBuffering)
                {
                    return; // nothing to do
                }

                Action action = this.SelectBufferingAction(isBuffering);
                foreach (var device in DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>())
                {
                    action(device);
                }
            }
        }

        private void OnRequestedStateChanged(object sender, EventArgs e)
        {
            this.OnRequestedStateChanged((IRequestsGlobalPriroraConMonTxBuffering)sender);
        }

        private void OnStartBuffering(IxsaRio device)
        {
            // This controller passes itself as the token, so each device receives its start and
            // stop under the same token.
            device.TxBuffer.StartBuffering(this);
        }

        private void OnStopBuffering(IxsaRio device)
        {
            device.TxBuffer.StopBuffering(this);
        }
    }
}
