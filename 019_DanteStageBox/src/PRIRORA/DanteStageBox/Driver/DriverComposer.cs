/*
 * Registers the stage box driver with the shared repositories. It first adds the parameter id
 * enums as known snapshot types, then registers the parameter factory, then the factory lookups,
 * and finally the device driver providers.
 */
using DanteStageBox.Driver;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.DanteStageBox.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // Four id enums are registered here so that snapshots can handle their values.
            Snapshot.AddKnownTypes(typeof(DeviceParameterId),
                                   typeof(AnalogueInputParameterId),
                                   typeof(AnalogueOutputParameterId),
                                   typeof(GpiOutputParameterId));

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
            // Eight lookups are registered in one call, one for each parameter id family that the
            // driver uses.
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(
                new AnalogueOutputParameterFactoryLookup(),
                new CompensatedAudioInputParameterFactoryLookup(),
                new CompensatedDeviceParameterFactoryLookup(),
                new DiagnosticEventParameterFactoryLookup(),
                new GpiInputParameterFactoryLookup(),
                new GpiOutputParameterFactoryLookup(),
                new AnalogueInputParameterFactoryLookup(),
                new DeviceParameterFactoryLookup());
        }

        private static void RegisterDeviceDriverFactories()
        {
            // Four driver providers are registered, each paired with its own classification:
            // compensated and uncompensated variants in eight-channel and sixteen-channel forms.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new UncompensatedEightInOutDeviceDriver.Provider(new UncompensatedEightInOutClassification()),
                new CompensatedInput8Driver.Provider(new CompensatedEightInOutClassification()),
                new UncompensatedSixteenInDeviceDriver.Provider(new UncompensatedSixteenInClassification()),
                new CompensatedInput16Driver.Provider(new CompensatedSixteenInClassification()));
        }
    }
}
