/*
 * Wires the driver into the update server through three singleton registries.
 */
using A32.Update;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;

namespace PRIRORA.A32.Update
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // Registers the filter provider so that only nodes with a supported model ID are
            // offered.
            NodeFilterProvidersImporter.Instance.RegisterProvider(new SupportedModelNodeFilterProvider());
            // This single instance goes both to the handler registry and to DirectoryProvider, so
            // both refer to the same object.
            A32DeviceHandler item = new A32DeviceHandler();
            ProgrammableDeviceHandlerRegistry.Instance.Register(item);
            ProgramDataPathProvidersRegistry.Instance.Register(new DirectoryProvider(item));
        }
    }
}
