/*
 * Registers the GPIO32 node filter, device handler and firmware path provider with their
 * registries, giving the path provider the same handler instance that was registered just before
 * it.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;

namespace PRIRORA.GPIO32.Update
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            NodeFilterProvidersImporter.Instance.RegisterProvider(new global::GPIO32.Update.Gpio32NodeFilterProvider());
            global::GPIO32.Update.Gpio32DeviceHandler deviceHandler = new global::GPIO32.Update.Gpio32DeviceHandler();
            ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);
            ProgramDataPathProvidersRegistry.Instance.Register(new global::GPIO32.Update.Gpio32ProgramDataPathProvider(deviceHandler));
        }
    }
}
