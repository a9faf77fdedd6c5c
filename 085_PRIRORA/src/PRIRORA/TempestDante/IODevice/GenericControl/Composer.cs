/*
 * Registers the audio-input device monitor and the per-device control factories during early
 * server bootstrap. All the work happens in the constructor. It creates the monitor, then hands
 * five control-component factories and four parameter-controller factories to their singleton
 * registries.
 */
using System.ComponentModel.Composition;
using DanteFacade.AppInit;
using DanteFacade.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice.GenericControl.Construction;
using PRIRORA.TempestDante.PriroraVendor.AppInit;
using PRIRORA.UtilsLib.Platform.Composition;
using TempestDante.IODevice.GenericControl;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    /// <summary>
    /// MEF exports this as an early-bootstrap component with a Shared creation policy, so one
    /// container creates and reuses a single instance, and the registrations below run once per
    /// container.
    /// </summary>
    [Export(typeof(IServerEarlyBootstrapComponent)), PartCreationPolicy(CreationPolicy.Shared)]
    public class Composer : ServerEarlyBootstrapComponent {
        public Composer() {
            // The monitor is not kept in a field, so only what its constructor sets up matters
            // here.
            new global::TempestDante.IODevice.GenericControl.AudioInputsDevicesMonitor();
            RegisterControlComponentFactories();
            RegisterParameterControllerFactories();
        }
        /// <summary>
        /// Registers four parameter-controller factories in one call: ownership state, owner name,
        /// analogue input mode and LED colour.
        /// </summary>
        private void RegisterParameterControllerFactories() => DeviceParameterControllerFactoryRegistry.Instance.RegisterParameterControllerFactories(new ParameterControllerFactory[] { new LocalOwnershipStateParameterControllerFactory(), new OwnerNameParameterFactory(), new AnalogueInputModeParameterControllerFactory(), new LedColourParameterControllerFactory() });

        /// <summary>
        /// Registers five builders, each of which creates one control component when given an
        /// assigner regularity and an index.
        /// </summary>
        private void RegisterControlComponentFactories() => DeviceControlComponentFactoryRegistry.Instance.RegisterFactories(new IBuildsDeviceControlComponent[] { new global::TempestDante.IODevice.GenericControl.DeviceHasBeenBrowsedAssignerFunction.Factory(), new DeviceIpAddressesAssignerFunction.Factory(), new global::TempestDante.IODevice.GenericControl.DeviceManufacturerAssignerFunction.Factory(), new global::TempestDante.IODevice.GenericControl.DeviceModelAssignerFunction.Factory(), new DeviceSampleRateAssignerFunction.Factory() });
    }
}
