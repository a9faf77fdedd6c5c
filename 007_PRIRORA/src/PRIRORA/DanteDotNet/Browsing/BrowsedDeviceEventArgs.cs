/*
 * Event data that carries one browsed Device, set when constructed and exposed read-only.
 */
using System;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class BrowsedDeviceEventArgs : EventArgs
    {
        private readonly Device device;

        public BrowsedDeviceEventArgs( Device device) => this.device = device;
        public Device Device => device;
    }
}
