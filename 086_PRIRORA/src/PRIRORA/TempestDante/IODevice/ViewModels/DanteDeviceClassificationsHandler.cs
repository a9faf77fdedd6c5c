using System;
using PRIRORA.Severity;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.TempestDante.ViewModels;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// An object which handles classifications and creates DanteDeviceViewModels
    /// for the device, given its classification.
    /// <para>This class along with the DanteDeviceViewModels, Loader, ComponentAssigner and related attributes work
    /// to seperate out the logic to set up and populate backend objects from the assignment and updating of the ViewModel.
    /// There are five component parts to the system: the ViewModel, the Assignment, the Loader,
    /// the ComponentAssigner and this object.</para>
    /// <para>Each DanteDeviceViewModel has a type specific CreateDevice static method
    /// which is called by this class. The main function is handled by the base DanteDeviceClassificationsHandler
    /// but can be overwritten by the type specific classifications handler (Eg. the CompactTrinityDanteBlockClassificationsHandler).
    /// This function is injected into the Add method of the DanteDevicesRegistryViewModel where the ViewModel-Assignment step occurs.</para></summary>
    public abstract class DanteDeviceClassificationsHandler : ClassificationsHandler
    {
        /// <summary>
        /// Create a DanteDeviceViewModel specific for the vendor implementation.
        /// </summary>
        /// <returns>new DanteDeviceViewModel</returns>
        protected abstract DanteDeviceViewModel BuildDanteDeviceViewModel();

        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("DanteDeviceClassificationsHandler");
        /// <summary>
        /// Gets the TraceSource object.
        /// </summary>
        public static SeverityTraceSource Trace
        {
            get { return _trace; }
        }

        /// <summary>
        /// Assigns and loads the DanteDeviceViewModel.
        /// </summary>
        /// <param name="device"></param>
        /// <returns>Boolean value indicating whether the <see cref="DanteDeviceViewModel"/> was successfully loaded.</returns>
        protected static bool LoadDevice(DanteDeviceViewModel device)
        {
            try
            {
                // The loader and assigner are only needed while components are assigned and are
                // disposed before Load runs, so Load sees a fully assigned device.
                using (var loader = new Loader(device, AssignerFunctionsHelper.FunctionsLocation))
                using (var assigner = new ComponentAssigner(loader, true))
                    assigner.AssignComponents();

                device.Load();
            }
            catch (Exception e)
            {
                DanteDeviceClassificationsHandler.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to load Dante device: {0}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function is called by the Hardware Management code. It creates a DanteDeviceViewModel and adds it to the DanteDevicesRegistryViewModel.
        /// </summary>
        /// <param name="classification">The identified classification of the new device.</param>
        /// <param name="deviceIndex">The ID of this device, used by the client code.</param>
        /// <returns>Boolean value whether the device was created and added successfully.</returns>
        public sealed override bool HandleClassificationAtIndex(Classification classification, int deviceIndex)
        {
            DanteDeviceViewModel device = BuildDanteDeviceViewModel();
            // A derived handler can return null to decline a classification; the device is then
            // not added and the caller gets false.
            if (device == null)
                return false;
            // The index is set before Add so that the registry and LoadDevice already see the
            // client handle.
            device.Index = deviceIndex;
            // LoadDevice is handed over rather than called here, so the registry decides when
            // assignment and loading happen.
            DanteDevicesRegistryViewModel.Instance.Add(device, LoadDevice);
            return true;
        }

        /// <summary>
        /// This function is called by the Hardware Management code. If the device at the given index is not the one that is supposed to be there, remove it.
        /// </summary>
        /// <param name="index">The ID of this device, used by the client code.</param>
        public sealed override void ClearDeviceAtIndex(int index)
        {
            DanteDeviceClassificationsHandler.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ClearDeviceAtIndex: {0}", index);
            // The device's assigner children are unloaded as part of removal, so a stale entry
            // does not keep its backend bindings.
            DanteDevicesRegistryViewModel.Instance.RemoveIndexedDevice(index, device=>device.UnloadAllAssignerChildren());
        }
    }
}
