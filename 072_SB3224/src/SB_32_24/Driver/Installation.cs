/*
 * Wires up SB_32_24 driver parameters and IO. One extension feeds the overload flag of each
 * meterable Audio input and output into the device's AnySignalOverload logical-OR parameter. A
 * helper registers the ownership contexts of the IO in one domain with every DeviceParameterId
 * marked as a channel ownership macro. Most of the other types are static tables that map each
 * parameter id of an IO kind to the factory type that creates that parameter, and each table is
 * exposed through the ParameterFactories override. The rest are builders: one turns an event id
 * and slot into a DiagnosticEvent, and one pairs compensated analogue input drivers with analogue
 * output drivers for a slot.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.SB_32_24.Driver.Construction;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    internal static class SignalOverloadExtensions
    {
        /// <summary>
        /// Adds the overload flag of every meterable input and output in the Audio sub-host to the OverloadOr
        /// parameter, so one overload anywhere raises the unit-wide flag. Inputs are added before
        /// outputs.
        /// </summary>
        public static void RegisterSignalOverloadFlags(this DanteDeviceDriver<DeviceParameterId> driver)
        {
            // The driver must be non-null, because it is dereferenced on the next line.
            PriroraAssert.Assert(driver != null);
            // Only the Audio sub-host is read, so IO in other sub-hosts, such as DanteModule or
            // ChannelSwitch, never feeds this flag.
            var deviceIOCollection = driver.GetDeviceIOCollection(SubHostId.Audio);
            // AnySignalOverload must be hosted as a LogicalOrDeviceParameter. The collected flags
            // are put into an array and passed in one call.
            var value = driver.GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.AnySignalOverload);
            // IO in the Audio sub-host that is not IMeterable is skipped and does not take part in the OR.
            value.RegisterSwitchParameters(Enumerables.Flatten<DeviceIO>(deviceIOCollection.Inputs,
                deviceIOCollection.Outputs).OfType<IMeterable>().Select(meterable => meterable.SignalOverloadFlagParameter)
                .ToArray());
        }
    }

    /// <summary>
    /// Static helper for channel ownership macros. Its id list is computed once, when the class is
    /// first used.
    /// </summary>
    internal static class OwnershipDomains 
    {
        /// <summary>
        /// Scans every DeviceParameterId entry and keeps the keys whose
        /// ChannelOwnershipMacroAttribute value is non-null. If no entry carries it, the array is
        /// empty and AddChannelOwnershipDomain registers nothing.
        /// </summary>
        private static readonly DeviceParameterId[] ownershipMacroParameterIds = AttributeHelpers
            .GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
            .Where(entry => entry.Value != null)
            .Select(entry => entry.Key)
            .ToArray();

        /// <summary>
        /// Registers the ownership contexts of the driver's channels owned in the given domain with
        /// each of the driver's channel ownership macros.
        /// </summary>
        public static void AddChannelOwnershipDomain<T>(T driver, DomainId domainId)
            where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // Leaves out IO whose OwnershipDomainId differs, and IO that is not IOwnable. ToArray
            // runs the query once, so every macro receives the same array; with no matching IO,
            // each macro still gets an empty array.
            var contexts = driver.DanteDeviceIO.Where(io => io.OwnershipDomainId == domainId)
                .OfType<IOwnable>().Select(ownable => ownable.OwnershipContext).ToArray();
            // Every macro id is fetched as an OwnershipMacroDeviceParameter and given the full
            // context array. The domain's IO is therefore registered with each macro, not with a
            // chosen one.
            foreach (var parameterId in ownershipMacroParameterIds)
                driver.GetDeviceParameter<OwnershipMacroDeviceParameter>(parameterId).RegisterOwnershipContexts(contexts);
        }
    }
    
    /// <summary>
    /// Factory table for Dante modules that carry a source name. Both of its ids use the switch
    /// factory.
    /// </summary>
    internal class DanteModuleWithSrcParameterFactoryLookup : ParameterFactoryLookup<DanteModuleWithSrcParameterId>
    {       
        /// <summary>
        /// Returns the shared static table, so every instance of this lookup sees the same
        /// dictionary.
        /// </summary>
        protected override Dictionary<DanteModuleWithSrcParameterId, System.Type> ParameterFactories => factories;
        
        private static readonly Dictionary<DanteModuleWithSrcParameterId, System.Type> factories =
            new Dictionary<DanteModuleWithSrcParameterId, System.Type>
            {
                { DanteModuleWithSrcParameterId.SourceName, typeof(SwitchParameterFactory) },
                { DanteModuleWithSrcParameterId.BacklightBrightness, typeof(SwitchParameterFactory) }
            };
    }

    internal sealed class DiagnosticEventParameterFactoryLookup : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        protected override Dictionary<DiagnosticEventParameterId, System.Type> ParameterFactories => factories;

        /// <summary>
        /// Only the Count id has an entry, and it is built as an event-count parameter.
        /// </summary>
        private static readonly Dictionary<DiagnosticEventParameterId, System.Type> factories =
            new Dictionary<DiagnosticEventParameterId, System.Type> { { DiagnosticEventParameterId.Count, typeof(EventCountDeviceParameter.Factory) } };
    }
    
    /// <summary>
    /// Concrete builder that makes the generic DiagnosticEventsBuilder produce DiagnosticEvent
    /// objects.
    /// </summary>
    internal sealed class DiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        /// <summary>
        /// Creates a new DiagnosticEvent for each id and slot pair it is called with. The builder
        /// keeps no state of its own.
        /// </summary>
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot) => 
            new DiagnosticEvent(eventId, slot);
    }

    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        protected override Dictionary<AnalogueInputParameterId, System.Type> ParameterFactories => factories;

        /// <summary>
        /// Gain and preamp each get three entries: a compensated value, a compensating trim and a
        /// reset entry. Gain and FixedGain share GainParameterFactory, and SignalPresent is built
        /// by the overload-flag factory.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, System.Type> factories =
            new Dictionary<AnalogueInputParameterId, System.Type>
            {
                { AnalogueInputParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.LocalLabel, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputParameterId.MeterState, typeof(MeterSlotParameterFactory) },
                { AnalogueInputParameterId.SignalPresent, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { AnalogueInputParameterId.Gain, typeof(GainParameterFactory) },
                { AnalogueInputParameterId.FixedGain, typeof(GainParameterFactory) },
                { AnalogueInputParameterId.PhantomPower, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.PadState, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.ValueState, typeof(IntParameterFactory) },
                { AnalogueInputParameterId.Attention, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputParameterId.OwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputParameterId.CompensatedGain, typeof(CompensatedGainParameterFactory) },
                { AnalogueInputParameterId.CompensatingTrimGain, typeof(CompensatingTrimGainParameterFactory) },
                { AnalogueInputParameterId.ResetGainCompensation, typeof(ResetGainCompensationDeviceParameterFactory) },
                { AnalogueInputParameterId.CompensatedPreamp, typeof(CompensatedGainParameterFactory) },
                { AnalogueInputParameterId.CompensatingTrimPreamp, typeof(CompensatingTrimGainParameterFactory) },
                { AnalogueInputParameterId.ResetPreampCompensation, typeof(ResetGainCompensationDeviceParameterFactory) },
                { AnalogueInputParameterId.NoiseCompletedFlagState, typeof(LatchingFlagDeviceParameter.Factory) },
                { AnalogueInputParameterId.ClippedCompletedFlagState, typeof(LatchingFlagDeviceParameter.Factory) }
            };
    }

    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        protected override Dictionary<AnalogueOutputParameterId, System.Type> ParameterFactories =>
            factories;

        /// <summary>
        /// Output channels only get naming, labels, metering, presence and mute parameters; there
        /// are no gain or ownership entries.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, System.Type> factories =
            new Dictionary<AnalogueOutputParameterId, System.Type>
            {
                { AnalogueOutputParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.LocalLabel, typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueOutputParameterId.MeterState, typeof(MeterSlotParameterFactory) },
                { AnalogueOutputParameterId.SignalPresent, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueOutputParameterId.Mute, typeof(SwitchParameterFactory) }
            };
    }

    internal sealed class ChannelSwitchInputParameterFactoryLookup : ParameterFactoryLookup<ChannelSwitchInputParameterId>
    {
        protected override Dictionary<ChannelSwitchInputParameterId, System.Type> ParameterFactories => factories;

        /// <summary>
        /// Both SourceSelect and Auto are built as switch parameters.
        /// </summary>
        private static readonly Dictionary<ChannelSwitchInputParameterId, System.Type> factories =
            new Dictionary<ChannelSwitchInputParameterId, System.Type>
            {
                { ChannelSwitchInputParameterId.SourceSelect, typeof(SwitchParameterFactory) },
                { ChannelSwitchInputParameterId.Auto, typeof(SwitchParameterFactory) }
            };
    }

    internal sealed class CompensatedAnalogueInputParameterFactoryLookup : ParameterFactoryLookup<CompensatedAnalogueInputParameterId>
    {
        protected override Dictionary<CompensatedAnalogueInputParameterId, System.Type> ParameterFactories =>
            factories;

        /// <summary>
        /// Compared with the plain analogue input table, this one adds LimiterTrimState and the
        /// fixed compensated gain and preamp entries. It has no compensating-trim,
        /// reset-compensation, ValueState, Attention or clipped-flag entries.
        /// </summary>
        private static readonly Dictionary<CompensatedAnalogueInputParameterId, System.Type> factories =
            new Dictionary<CompensatedAnalogueInputParameterId, System.Type>
            {
                { CompensatedAnalogueInputParameterId.Name, typeof(StringParameterFactory) },
                { CompensatedAnalogueInputParameterId.LocalLabel, typeof(StringParameterFactory) },
                { CompensatedAnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.MeterState, typeof(MeterSlotParameterFactory) },
                { CompensatedAnalogueInputParameterId.SignalPresent, typeof(SignalOverloadFlagParameterFactory) },
                { CompensatedAnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { CompensatedAnalogueInputParameterId.Gain, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.FixedGain, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.PhantomPower, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.PadState, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.LimiterTrimState, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.OwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.CompensatedGain, typeof(CompensatedGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.CompensatedFixedGain, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.CompensatedPreamp, typeof(CompensatedGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.CompensatedFixedPreamp, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.NoiseCompletedFlagState, typeof(LatchingFlagDeviceParameter.Factory) }
            };
    }

    /// <summary>
    /// Audio IO builder that pairs compensated input channel drivers with plain analogue output
    /// drivers.
    /// </summary>
    internal sealed class CompensatedAnalogueInputChannelsBuilder : AudioDeviceIOBuilder<CompensatedInputChannelDriver, AnalogueOutputChannelDriver>
    {
        /// <summary>
        /// Creates InputCount compensated input drivers for the given slot, where InputCount comes
        /// from the base builder.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<CompensatedInputChannelDriver> BuildInputChannels(PRIRORA.SolraLor.Domains.Slot slot) => 
            CompensatedInputChannelDriver.Create(slot, InputCount);

        /// <summary>
        /// Creates OutputCount analogue output drivers for the same slot that the inputs use.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(PRIRORA.SolraLor.Domains.Slot slot) => 
            AnalogueOutputChannelDriver.Build(slot, OutputCount);
    }

    internal class CompensatedDeviceParameterFactoryLookup : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        protected override Dictionary<CompensatedDeviceParameterId, System.Type> ParameterFactories => factories;

        /// <summary>
        /// OverloadOr and LatchedOr are both logical-OR parameters. ClockSelect is an integer
        /// parameter and SoftwareResetRequest is a switch.
        /// </summary>
        private static readonly Dictionary<CompensatedDeviceParameterId, System.Type> factories =
            new Dictionary<CompensatedDeviceParameterId, System.Type>
            {
                { CompensatedDeviceParameterId.ClockSelect, typeof(IntParameterFactory) },
                { CompensatedDeviceParameterId.OverloadOr, typeof(LogicalOrParameterFactory) },
                { CompensatedDeviceParameterId.LatchedOr, typeof(LogicalOrParameterFactory) },
                { CompensatedDeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { CompensatedDeviceParameterId.OwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { CompensatedDeviceParameterId.SoftwareResetRequest, typeof(SwitchParameterFactory) }
            };
    }
}
