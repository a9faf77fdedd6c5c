/*
 * Carries a browsed device and its network status to event handlers, both set once in the
 * constructor and read-only afterward.
 */
using System;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class DeviceNetworkStatusEventArgs : EventArgs
    {
        private readonly DanteFacade.Browsing.Device device;
        public DanteFacade.Browsing.Device Device
        {
            get { return device; }
        }

        private readonly DeviceNetworkStatus deviceNetworkStatus;
        public DeviceNetworkStatus DeviceNetworkStatus
        {
            get { return deviceNetworkStatus; }
        }

        public DeviceNetworkStatusEventArgs(DanteFacade.Browsing.Device device, DeviceNetworkStatus deviceNetworkStatus)
        {
            this.device = device;
            this.deviceNetworkStatus = deviceNetworkStatus;
        }
    }

    public enum DeviceNetworkStatus
    {
        /// <summary>
        /// Unknown is zero, so a default-initialized status reads as Unknown.
        /// </summary>
        Unknown = 0,
        Offline = 1,
        Online = 2
    }
}
