using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SB_16_12.Driver.Construction;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.SB_16_12.Driver
{
	public static class DriverComposer
	{
		public static void ComposeDriver()
		{
			// Parameter id enums are registered with snapshots so saved state holding them can be
			// round-tripped.
			Snapshot.AddKnownTypes(
				typeof(DeviceParameterId),
				typeof(CompensatedDeviceParameterId),
				typeof(AnalogueInputParameterId),
				typeof(CompensatedAnalogueInputParameterId),
				typeof(AnalogueOutputParameterId),
				typeof(DigitalInputParameterId),
				typeof(DigitalOutputParameterId),
				typeof(ChannelSwitchInputParameterId));

			// Factories are registered before the lookups and device driver factories that may
			// resolve them.
			RegisterParameterFactories();

			RegisterParameterFactoryLookups();

			RegisterDeviceDriverFactories();
		}

        private static void RegisterParameterFactories()
        {
            ParameterFactoryRepository.Instance.RegisterParameterFactory(
                new ResetGainCompensationDeviceParameterFactory());
        }

        private static void RegisterParameterFactoryLookups()
        {
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(
                new AnalogueInputParameterFactoryLookup(),
                new AnalogueOutputParameterFactoryLookup(),
                new ChannelSwitchInputParameterFactoryLookup(),
                new CompensatedAnalogueInputParameterFactoryLookup(),
                new CompensatedDeviceParameterFactoryLookup(),
                new DeviceParameterFactoryLookup(),
                new DanteModuleParameterFactoryLookup(),
                new DanteModuleWithSrcParameterFactoryLookup(),
                new DigitalInputParameterFactoryLookup(),
                new global::SB_16_12.Driver.DigitalOutputParameterFactoryLookup(),
                new DiagnosticEventParameterFactoryLookup());
        }

        private static void RegisterDeviceDriverFactories()
        {
            // One driver factory per model variant, each given its own device classification.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new global::SB_16_12.Driver.SB_16_12_A_DeviceDriver.DeviceDriverProducer(
					new SB_16_12_A_DeviceClassification()),
                new global::SB_16_12.Driver.SB_16_12_B_DeviceDriver.DeviceDriverProducer(
					new SB_16_12_B_DeviceClassification()));
        }
    }
}
