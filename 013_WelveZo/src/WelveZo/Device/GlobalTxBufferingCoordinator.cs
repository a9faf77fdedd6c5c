/*
 * Turns transmit buffering on for every registered device while at least one requester asks for
 * it, and off again once none do. The constructor subscribes to each imported requester's
 * state-change event, and every event goes through UpdateRequester. It updates a locked set of
 * active requesters and acts only when that set moves between empty and non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.UtilsLib.Platform.Composition;

namespace WelveZo.Device
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GlobalTxBufferingCoordinator : ServerBootstrapComponent
    {
        /// <summary>
        /// Holds requesters whose RequestedState is currently true, and doubles as the lock object.
        /// </summary>
        readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> requesters = 
            new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();
        
        [ImportingConstructor]
        GlobalTxBufferingCoordinator([ImportMany] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)
        {
            foreach( var i in requesters )
                i.RequestedStateChanged += OnRequestedStateChanged;
        }

        Action<IxsaRio> GetBufferingAction(bool bufferingRequested)
            => bufferingRequested ? new Action<IxsaRio>(StartBuffering) : StopBuffering;
        
        void UpdateRequester(IRequestsGlobalPriroraConMonTxBuffering requester)
        {
            lock( this.requesters )
            {
                var wasRequested = this.requesters.Count != 0;
                
                if( requester.RequestedState )
                {
                    // A repeated event with an unchanged state leaves the set as it was, so the
                    // method returns without touching devices.
                    if( !this.requesters.Add(requester) )
                        return;
                }
                else
                {
                    if( !this.requesters.Remove(requester) )
                        return;
                }
                
                var isRequested = this.requesters.Count != 0;

                // Example: with two active requesters, one withdrawing leaves a count of 1, both
                // flags stay true, and devices are left alone.
                if( wasRequested == isRequested )
                    return;
                
                var action = GetBufferingAction(isRequested);
                
                // This pass runs inside the lock, so start and stop passes cannot interleave.
                foreach( var i in DeviceRegistry.Instance.AllDevices )
                    action(i);
            }
        }

        void OnRequestedStateChanged(object sender, EventArgs e) 
            => UpdateRequester((IRequestsGlobalPriroraConMonTxBuffering)sender);

        void StartBuffering(IxsaRio device) => device.TxBuffer.StartBuffering(this);
        void StopBuffering(IxsaRio device) => device.TxBuffer.StopBuffering(this);
    }
}
