/*
 * Wires this device's update support into shared registries. It registers a node filter, then a
 * device handler, then a data-path provider built around that same handler instance.
 */
using SB_16_12.Update;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;

namespace PRIRORA.SB_16_12.Update
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            NodeFilterProvidersImporter.Instance.RegisterProvider(new Sb1612NodeFilterProvider());

            var deviceHandler = new Sb1612ProgrammableDeviceHandler();
            // The instance registered here is also passed to the path provider, so both registries
            // refer to one handler object.
            ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);

            ProgramDataPathProvidersRegistry.Instance.Register(new Sb1612ProgramDataPathProvider(deviceHandler));
        }
    }
}
