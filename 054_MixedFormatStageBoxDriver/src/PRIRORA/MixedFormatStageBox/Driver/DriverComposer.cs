/*
 * Registers the stage box's parameter-ID types with snapshotting and then registers a parameter
 * factory lookup for each of those types. ComposeDriver is the single entry point. The known-type
 * list and the factory array name the same eleven ID types in the same order, so adding a channel
 * kind means adding entries to both.
 */
using MixedFormatStageBox.Driver;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.MixedFormatStageBox.Driver;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // These enum types are registered as known types so snapshots containing parameter ids
            // of each kind can be handled.
            Snapshot.AddKnownTypes(
                typeof(DeviceParameterId),
                typeof(AnalogueInputParameterId),
                typeof(AnalogueInputWithMicParameterId),
                typeof(AnalogueInputWithLineGainParameterId),
                typeof(AnalogueOutputParameterId),
                typeof(DigitalInputParameterId),
                typeof(DigitalOutputParameterId),
                typeof(DigitalInputPairParameterId),
                typeof(GpioInputParameterId),
                typeof(GpioOutputParameterId),
                typeof(GpioOutputWithoutOwnershipParameterId));

            // Factory lookups are registered only after the known types.
            RegisterParameterFactoryLookups();
        }

        private static void RegisterParameterFactoryLookups()
        {
            var factories = new ParameterFactoryLookup[]
            {
                new DeviceParameterFactoryLookup(),
                new AnalogueInputParameterFactoryLookup(),
                new AnalogueInputWithMicParameterFactoryLookup(),
                new AnalogueInputWithLineGainParameterFactoryLookup(),
                new AnalogueOutputParameterFactoryLookup(),
                new DigitalInputParameterFactoryLookup(),
                new DigitalOutputParameterFactoryLookup(),
                new DigitalInputPairParameterFactoryLookup(),
                new GpioInputParameterFactoryLookup(),
                new GpioOutputParameterFactoryLookup(),
                new GpioOutputWithoutOwnershipParameterFactoryLookup()
            };
            // All eleven lookups go to the shared repository instance in a single call.
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(factories);
        }
    }
}
