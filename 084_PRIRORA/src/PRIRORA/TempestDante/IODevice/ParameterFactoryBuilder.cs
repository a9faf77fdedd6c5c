using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Supplies standard factory methods for all standard <see cref="DeviceParameter"/> needs.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IServerBootstrapComponent))]
    public class ParameterFactoryBuilder : ServerBootstrapComponent
    {
        /// <summary>
        /// Constructs a builder that supplies standard factory methods for all standard <see cref="DeviceParameter"/> needs.
        /// </summary>
        public ParameterFactoryBuilder()
        {
            // Registration happens once, when composition creates this shared bootstrap part.
            ParameterFactoryRepository.Instance.RegisterParameterFactories(new ParameterFactory[] {
                new ComparisonParameterFactory(),
                new CompensatedGainParameterFactory(),
                new CompensatingTrimGainParameterFactory(),
                new GainParameterFactory(),
                new IntParameterFactory(),
                new LogicalOrParameterFactory(),
                new MeterSlotParameterFactory(),
                new MultiSwitchStateParameterFactory(),
                new SignalOverloadFlagParameterFactory(),
                new StringParameterFactory(),
                new SwitchParameterFactory(),
                new SwitchWithMomentaryParameterFactory(),
#if REDNET_MESSAGE_LAYER
                // The serial parameters send through 010's message layer (PRIRORA.Message), which
                // stands nowhere in this code base: no build defines this symbol.
                new BoolSerialParameterFactory(),
                new StringSerialParameterFactory(),
                new IntSerialParameterFactory(),
                new GainSerialParameterFactory(),
#endif
                new EventCountDeviceParameter.Factory(),
                new LatchingFlagDeviceParameter.Factory(),
                new LedColourDeviceParameter.Factory(),
                new AnalogueInputModeDeviceParameter.ParameterFactory(),
                new ColourDeviceParameter.ParameterFactory(),
                new ResetDeviceMacroDeviceParameter.Factory(),
                new ResetLabelMacroDeviceParameter.Factory(),

                new LocalOwnershipStateDeviceParameter.Factory(),
                new OwnAllUnownedDomainsDeviceParameter.Factory(),
                new OwnerNameDeviceParameter.Factory(new OwnershipResolver()), 

                new OwnOrTakeAllDomainsDeviceParameter.Factory(),
                new ReleaseAllOwnedDomainsDeviceParameter.Factory(),
            });
        }
    }
}
