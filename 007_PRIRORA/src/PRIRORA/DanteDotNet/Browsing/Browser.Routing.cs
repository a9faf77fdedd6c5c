using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.DanteDotNet.Browsing
{
    // Browser's member that takes a RoutingDevice: it builds with Routing/RoutingDevice.cs.
    public sealed partial class Browser
    {
        /// <summary>
        ///     Reports the results of sending rescue device ping to
        ///     determine whether the device can be communicated with.
        /// </summary>
        /// <remarks>
        ///     This is used to expedite the process of marking a device as
        ///     offline.
        /// </remarks>
        /// <param name="routingDevice">The routing device to be pinged.</param>
        /// <param name="success">Whether or not the rescue ping was successful.</param>
        public void ReportDevicePingResult(RoutingDevice routingDevice, bool success)
        {
            // Only failed pings are queued. A device name that cannot be resolved is dropped
            // silently.
            if (!success)
            {
                var device = DeviceExtensions.GetDevice(routingDevice.Names.ProvisionalName);
                if (device != null)
                {
                    // This is queued rather than handled directly, so that reconfirmation is
                    // decided on the activity thread.
                    BrowserActivityQueue.Add(new BrowserActivity(BrowserEventType.ReportDevicePingFailed, device));
                }
            }
        }
    }
}
