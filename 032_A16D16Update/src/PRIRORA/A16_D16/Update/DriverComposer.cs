/*
 * Registers the A16_D16 update driver with three shared registries: a node filter, the firmware
 * device handler, and a data path provider.
 */
using A16_D16.Update;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;

namespace PRIRORA.A16_D16.Update
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            NodeFilterProvidersImporter.Instance.RegisterProvider(new SupportedModelNodeFilterProvider());

            // The same handler instance is also given to the path provider, so both registrations
            // refer to one object.
            var deviceHandler = new FirmwareDeviceHandler();
            ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);
            
            ProgramDataPathProvidersRegistry.Instance.Register(new FirmwareDataPathProvider(deviceHandler));
        }
    }
}
