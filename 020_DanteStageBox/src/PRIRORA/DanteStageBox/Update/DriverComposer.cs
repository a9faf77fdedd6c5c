/*
 * Registers the stage box update pieces in shared registries: the node filter, the device handler,
 * and a firmware path provider built around that same handler instance.
 */
using DanteStageBox.Update;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;

namespace PRIRORA.DanteStageBox.Update
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            NodeFilterProvidersImporter.Instance.RegisterProvider(new StageBoxNodeFilterProvider());
            var deviceHandler = new StageBoxDeviceHandler();
            ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);
            DanteSerialUpdate.ProgramDataPathProvidersRegistry.Instance.Register(new FirmwareDataPathProvider(deviceHandler));
        }
    }
}
