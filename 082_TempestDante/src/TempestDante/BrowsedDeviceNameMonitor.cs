/*
 * Watches name-change notifications for browsed devices. When a browsed device's name differs from
 * the provisional name of the routing device with the same index, it traces a warning and calls
 * ReResolveAsync with the new name. The browsed device is mapped to its index through
 * GetDeviceIndex on PublishXmlFile, and that index is then used as the id looked up in
 * RoutingDeviceRegistry. Any missing link (no device id, index -1 or no routing device) ends the
 * handling quietly.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.TempestDante.Routing;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace TempestDante
{
    /// <summary>
    /// Queues a re-resolve of the associated Dante routing device when a browsed Dante device changes its name.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class BrowsedDeviceNameMonitor : ServerBootstrapComponent
    {
        private BrowsedDeviceNameMonitor()
        {
            PackageToken.QuoteSolution.ExtractActivator.BrowsedDeviceNameChanged += this.OnBrowsedDeviceNameChanged;
        }

        #region BrowsedDeviceNameChanged handler

        private void ProcessBrowsedDeviceNameChanged(DanteFacade.Browsing.Device browsedDevice)
	    {
		    var deviceId = browsedDevice.SafelyGetDeviceId();
		    if (deviceId == null)
		    {
			    return;
		    }

            var index = PackageToken.QuoteSolution.PublishXmlFile.GetDeviceIndex(deviceId);
            if (index == -1)
            {
                return;
            }

            var routingDevice = RoutingDeviceRegistry.Instance.GetDeviceById(index);
            if (routingDevice == null)
            {
                return;
            }

            var newName = browsedDevice.Name;
            var oldName = routingDevice.Names.ProvisionalName;
            // An unchanged name needs no re-resolve, so repeated notifications carrying the same
            // name do nothing.
            if (oldName == newName)
            {
                return;
            }
            DiagnosticResources.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Detected that Dante device \"{0}\" has changed its name to \"{1}\"; queuing re-resolve for associated Dante routing device.", oldName, newName);
            routingDevice.ReResolveAsync(newName);
	    }

        #endregion
        #region BrowsedDeviceNameChanged event handler

        void OnBrowsedDeviceNameChanged(object sender, NodeEventArgs e)
	    {
		    this.ProcessBrowsedDeviceNameChanged(e.Node.Device);
	    }

        #endregion
    }
}
