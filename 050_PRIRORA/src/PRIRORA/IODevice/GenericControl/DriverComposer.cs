/*
 * Registers the three per-device component factories with the shared registry. DeviceController
 * builds components only from factories registered before it is constructed, so this must be
 * called before any controller is created.
 */
using PRIRORA.IODevice.GenericControl;

namespace PRIRORA.IODevice.GenericControl
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // Each call appends again, so calling this twice registers every factory twice.
            DeviceControlComponentFactoryRegistry.Instance.RegisterFactories(
                new global::IODevice.GenericControl.DeviceClassificationAssignerFunction.Factory(),
                new DeviceIsOnlineAssignerFunction.Factory(),
                new DeviceNameAssignerFunction.Factory());
        }
    }
}
