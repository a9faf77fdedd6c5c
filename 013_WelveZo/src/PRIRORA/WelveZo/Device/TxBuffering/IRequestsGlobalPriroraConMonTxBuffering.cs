/*
 * Lets a component ask for global transmit buffering and announce when that request changes.
 */
namespace PRIRORA.WelveZo.Device.TxBuffering
{
    using System;

    public interface IRequestsGlobalPriroraConMonTxBuffering
    {
        bool RequestedState { get; }
        event EventHandler RequestedStateChanged;
    }
}
