/*
 * Wires the device driver into the shared registries when ComposeDriver is called. It first adds
 * six parameter id enums as known snapshot types. It then registers one parameter factory and then
 * eleven parameter factory lookups in the shared parameter repository. Finally it registers two
 * device driver producers with the global Dante driver factory, one for the A variant and one for
 * the B variant of the device.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SB_32_24.Driver.Construction;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.SB_32_24.Driver
{
	public static class DriverComposer
	{
		public static void ComposeDriver()
		{
			// All six id enums used by this driver's parameters are listed here together, before
			// any factory is registered.
			Snapshot.AddKnownTypes(
				typeof(DeviceParameterId),
				typeof(AnalogueInputParameterId),
				typeof(AnalogueOutputParameterId),
				typeof(DigitalInputParameterId),
				typeof(DigitalOutputParameterId),
				typeof(ChannelSwitchInputParameterId));

			RegisterParameterFactories();

			RegisterParameterFactoryLookups();

			RegisterDeviceDriverFactories();
		}

        private static void RegisterParameterFactories()
        {
            // Registers one factory, for resetting gain compensation, directly and ahead of the
            // lookups.
            ParameterFactoryRepository.Instance.RegisterParameterFactory(
                new ResetGainCompensationDeviceParameterFactory());
        }

        private static void RegisterParameterFactoryLookups()
        {
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(
                new global::SB_32_24.Driver.AnalogueInputParameterFactoryLookup(),
				new global::SB_32_24.Driver.AnalogueOutputParameterFactoryLookup(),
				new global::SB_32_24.Driver.ChannelSwitchInputParameterFactoryLookup(),
				new global::SB_32_24.Driver.CompensatedAnalogueInputParameterFactoryLookup(),
				new global::SB_32_24.Driver.CompensatedDeviceParameterFactoryLookup(),
				new global::SB_32_24.Driver.DeviceParameterFactoryLookup(),
				new global::SB_32_24.Driver.DanteModuleWithSrcParameterFactoryLookup(),
				new global::SB_32_24.Driver.DigitalInputParameterFactoryLookup(),
				new global::SB_32_24.Driver.DiagnosticEventParameterFactoryLookup(),
				new global::SB_32_24.Driver.DigitalOutputParameterFactoryLookup(),
				new global::SB_32_24.Driver.DanteModuleParameterFactoryLookup());
        }

        private static void RegisterDeviceDriverFactories()
        {
            // Each producer is given a new classification object of its own variant: the A
            // classification goes to the A driver producer and the B classification to the B one.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new global::SB_32_24.Driver.SB_32_24_A_DeviceDriver.DeviceDriverProducer(
					new SB_32_24_A_DeviceClassification()),
                new global::SB_32_24.Driver.SB_32_24_B_DeviceDriver.DeviceDriverProducer(
					new SB_32_24_B_DeviceClassification()));
        }
    }
}
