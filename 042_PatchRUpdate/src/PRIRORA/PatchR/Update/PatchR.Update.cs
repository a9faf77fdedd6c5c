namespace PRIRORA.PatchR.Update
{
    using System.Collections.Generic;

    using DanteFacade;

    using DanteSerialUpdate;
    using DanteUpdateServer;

    using WelveZo;

    using SerialUpdate;

    using global::PatchR.Update;

    /// <summary>
    /// Module driver, which registers all the other modules.
    /// </summary>
    public static class DriverComposer
    {
        /// <summary>
        /// Populate database with handler for each device type handled by this module.
        /// </summary>
        public static void ComposeDriver()
        {
            // The same filter provider instance is what decides which discovered nodes reach the
            // handler registered below.
            var nodeFilterProvider = new SupportedNodeFilterProvider();
            NodeFilterProvidersImporter.Instance.RegisterProvider(nodeFilterProvider);
            // One handler instance is shared by the handler registry and the path provider, so
            // both see the same object.
            var deviceHandler = new FirmwareDeviceHandler();
            ProgrammableDeviceHandlerRegistry.Instance.Register(deviceHandler);
            ProgramDataPathProvidersRegistry.Instance.Register(new FirmwareProgramDataPathProvider(deviceHandler));
        }
    }


    /// <summary>
    /// Contains model ids which are supported by <see cref="DriverComposer"/>.
    /// </summary>
    public static class ModelIdsProvider
    {
        /// <summary>
        /// Built from three bytes; supported ids are compared with Equals against each device's
        /// model id.
        /// </summary>
        private static readonly Id64 kpmModelId = IdExtensions.ConvertToId(new byte[] { 0xab, 0x17, 0x9E });

        /// <summary>
        /// Short model ids supported by this configuration.
        /// </summary>
        public static IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                // Iterator yields a single id; add further supported models here so the filter and
                // the handler both pick them up.
                yield return kpmModelId;
            }
        }
    }
}
