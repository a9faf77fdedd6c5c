/*
 * Registers this update driver with shared registries: a node filter provider, then a firmware
 * device handler that is also handed to the data path provider.
 */
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;
using PRIRORA.DanteSerialUpdate;
using SB_32_24.Update;

namespace PRIRORA.SB_32_24.Update
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            NodeFilterProvidersImporter.Instance.RegisterProvider(new NodeFilterProvider());

            // One handler instance is shared, so the data path provider reports the same handler
            // that is registered.
            var deviceHandler = new FirmwareDeviceHandler();
            ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);
            ProgramDataPathProvidersRegistry.Instance.Register(new FirmwareDataPathProvider(deviceHandler));
        }
    }
}
