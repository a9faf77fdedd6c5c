/*
 * Wires the mezzanine card driver into the update server by registering its node filter, device
 * handler and program data path provider with their singleton registries.
 */
using DanteMezzCard.Update;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;

namespace PRIRORA.DanteMezzCard.Update
{
    /// <summary>
    /// DriverComposer
    /// </summary>
	public static class DriverComposer
	{
		public static void ComposeDriver()
		{
			var nodeFilterProviders = NodeFilterProvidersImporter.Instance;
			nodeFilterProviders.RegisterProvider(new MezzCardNodeFilterProvider());
			var programmableDeviceHandler = new MezzCardDeviceHandler();
			var programmableDeviceHandlerRegistry = ProgrammableDeviceHandlerRegistry.Instance;
			programmableDeviceHandlerRegistry.Register(programmableDeviceHandler);
			var programDataPathProvidersRegistry = ProgramDataPathProvidersRegistry.Instance;
			// The path provider receives the same handler instance registered above, so both
			// registries refer to one handler object.
			var programDataPathProvider = new MezzCardProgramDataPathProvider(programmableDeviceHandler);
			programDataPathProvidersRegistry.Register(programDataPathProvider);
		}
	}
}
