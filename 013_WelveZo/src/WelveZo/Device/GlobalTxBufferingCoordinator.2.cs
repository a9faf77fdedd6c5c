/*
 * Coordinates transmit buffering across every registered device. Each imported requester's
 * state-change event feeds UpdateRequest, which keeps a set of requesters currently asking for
 * buffering. Devices are told to start or stop only when that set turns non-empty or empty, with
 * the coordinator passing itself to each device's buffer.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel.Composition;

using JetBrains.Annotations;

using PRIRORA.WelveZo.Device;

using PRIRORA.WelveZo.Device.TxBuffering;

using PRIRORA.UtilsLib.Composition;



namespace WelveZo.Device

{

    [Export(typeof(IServerBootstrapComponent))]

    [PartCreationPolicy(CreationPolicy.Shared)]

    internal sealed class GlobalTxBufferingCoordinator : ServerBootstrapComponent

    {

        /// <summary>
        /// Buffering is wanted exactly while this set is non-empty; it also serves as the lock
        /// guarding the count checks and device calls.
        /// </summary>
        private readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> _activeRequests = new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();



        [ImportingConstructor]

        private GlobalTxBufferingCoordinator([ImportMany] [NotNull] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)

        {

            foreach (var requester in requesters)

            {

                requester.RequestedStateChanged += OnRequestedStateChanged;

            }

        }



        [NotNull]

        private System.Action<IxsaRio> GetDeviceAction(bool buffering)

        {

            return buffering ? (System.Action<IxsaRio>) StartBuffering : StopBuffering;

        }



        private void UpdateRequest([NotNull] IRequestsGlobalPriroraConMonTxBuffering requester)

        {

            lock (_activeRequests)

            {

                var wasBuffering = _activeRequests.Count != 0; // already any per device rqst



                if (requester.RequestedState)

                {

                    // A false Add means this requester was already counted, so a repeated
                    // notification leaves the devices untouched.
                    if (!_activeRequests.Add(requester))

                    {

                        return;

                    }

                }

                else

                {

                    // A false Remove means the requester was not counted, so nothing changes.
                    if (!_activeRequests.Remove(requester))

                    {

                        return;

                    }

                }



                var isBuffering = _activeRequests.Count != 0; // any per device rqst



                // Example: with two requesters on, one turning off drops the count from 2 to 1;
                // both flags stay true and no device is called.
                if (wasBuffering == isBuffering) // state has not changed

                {

                    return;

                }



                var deviceAction = GetDeviceAction(isBuffering);



                // The loop runs inside the lock, so the start or stop calls from one transition
                // finish before another transition begins.
                foreach (var device in DeviceRegistry.Instance.AllDevices)

                {

                    deviceAction(device);

                }

            }

        }



        private void OnRequestedStateChanged([NotNull] object sender, EventArgs e)

        {

            // The cast relies on the sender being one of the requesters subscribed in the
            // constructor.
            UpdateRequest((IRequestsGlobalPriroraConMonTxBuffering) sender);

        }



        // ReSharper disable once SuggestBaseTypeForParameter

        private void StartBuffering(IxsaRio device)

        {

            device.TxBuffer.StartBuffering(this);

        }



        // ReSharper disable once SuggestBaseTypeForParameter

        private void StopBuffering(IxsaRio device)

        {

            device.TxBuffer.StopBuffering(this);

        }

    }

}
