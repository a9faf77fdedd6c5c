/*
 * Receives network node callbacks and passes any node that describes a device to the shared
 * VectorToken, which updates or builds drivers for it. Detected and modified nodes get the same
 * treatment. Removals are ignored.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante;

namespace TempestDante.IODevice
{
    /// <summary>
    ///     Handles Dante devices that are being browsed.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ActionService : IHandlesNetworkActivity
    {
        [ImportingConstructor]
        private ActionService(VectorToken browsedDeviceHandler)
        {
            this.browsedDeviceHandler = browsedDeviceHandler;
        }


        void IHandlesNetworkActivity.ProcessNodeDetected(NodeSpecification nodeSpecification)
        {
            // A node that does not specify a device is dropped without any trace.
            if (nodeSpecification.SpecifiesDevice)
                browsedDeviceHandler.QuoteSolution(nodeSpecification.Device);
        }

        void IHandlesNetworkActivity.ProcessNodeModified(NodeSpecification nodeSpecification)
        {
            if (nodeSpecification.SpecifiesDevice)
                browsedDeviceHandler.QuoteSolution(nodeSpecification.Device);
        }

        /// <summary>
        /// This handler does nothing when a node is removed.
        /// </summary>
        void IHandlesNetworkActivity.ProcessNodeRemoved(NodeSpecification nodeSpecification)
        {
        }


        private readonly VectorToken browsedDeviceHandler;
    }
}
