/*
 * Wires the driver up in one call: ComposeDriver creates the devices monitor and hands it to the
 * attention-LED registrar. It then registers the device-control component factories and the
 * parameter-controller factories with their global registries.
 */
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.TempestDante.IODevice.GenericControl.Construction;
using TempestDante.IODevice.GenericControl;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    public static class DriverComposer
    {
    /// <summary>
    ///     Composes the driver.
    /// </summary>
    public static void ComposeDriver()
    {
      // Only the registrar receives this monitor; no reference to it survives this method.
      var devicesMonitor = new TempestDanteDevicesMonitor();

      ClearAllAttentionLedsRegistrar.Instance.Initialise(devicesMonitor);

      RegisterDevice();
      RegisterControl();
    }

    private static void RegisterDevice()
    {
      // global:: is needed because, inside this namespace, an unqualified TempestDante binds to
      // the nested PRIRORA.TempestDante instead of the top-level namespace.
      DeviceControlComponentFactoryRegistry.Instance.RegisterFactories(new IBuildsDeviceControlComponent[]
      {
        new global::TempestDante.IODevice.GenericControl.DeviceHasBeenBrowsedAssignerFunction.Factory(),
        new DeviceIpAddressesAssignerFunction.Factory(),
        new global::TempestDante.IODevice.GenericControl.DeviceManufacturerAssignerFunction.Factory(),
        new global::TempestDante.IODevice.GenericControl.DeviceModelAssignerFunction.Factory(),
        new DeviceSampleRateAssignerFunction.Factory()
      });
    }

    private static void RegisterControl()
    {
      // Registers the four parameter-controller factories for ownership state, owner name,
      // analogue input mode and LED colour.
      Profiler.Instance.RegisterParameterControllerFactories(new ParameterControllerFactory[]
      {
        new LocalOwnershipStateParameterControllerFactory(),
        new OwnerNameParameterFactory(),
        new AnalogueInputModeParameterControllerFactory(),
        new LedColourParameterControllerFactory()
      });
    }
    }
}
