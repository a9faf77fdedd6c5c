/*
 * Builds the view model tree for the SB 16.12 B, the unit with the compensation board. The public
 * constructor chains to a private one with the output count, which passes the three class
 * constants to the shared base and then registers compensated operating level, ownership and
 * channel components as children. Unlike rev A it exposes no AES channels, Dante modules,
 * recalibrate-all or reset controls.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Container view model for the SB 16.12 with the compensation board
    /// </summary>
    [ScopeNamePrefix("NetIoSB1612B.")]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    [DeviceClassification("SB 16.12 B")]
    public class SB_16_12_B_ViewModel : SB_16_12_ViewModel, IOwnable, IHasChannels, IHasOperatingLevel
    {
        /// <inheritdoc />
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        /// <inheritdoc />
        [AssignableComponent(nameof(OperatingLevel))]
        public IOperatingLevel OperatingLevel { get; private set; }

        /// <inheritdoc />
        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership { get; private set; }

        /// <inheritdoc />
        [AssignableComponent(nameof(Channels))]
        public IChannelsVm Channels { get; private set; }

        /// <inheritdoc />
        protected override string UserFriendlyClassification => "SB 16.12 (Comp)";

        // The counts of 069's SB 16.12 B driver ([SB_16_12_Specification]): 16 analogue inputs; one
        // fan, two power supplies and one temperature sensor per unit.
        private const int NUM_DA_OUTPUTS = 16;
        /// <summary>
        /// These three counts go to the base constructor in the order encoder switch events, LEDs,
        /// latched switches.
        /// </summary>
        private const int NUM_ASSIGNABLE_ENCODER_SWITCH_EVENTS = 1;
        private const int NUM_ASSIGNABLE_LEDS = 2;
        private const int NUM_LATCHED_SWITCHES = 1;

        /// <inheritdoc />
        public SB_16_12_B_ViewModel() : this(NUM_DA_OUTPUTS)
        {
        }

        /// <summary>
        /// numDigitalOutputs reaches only CompensatedChannelsViewModel; the public constructor
        /// supplies NUM_DA_OUTPUTS, which is 16.
        /// </summary>
        private SB_16_12_B_ViewModel(int numDigitalOutputs) :
            base(NUM_ASSIGNABLE_ENCODER_SWITCH_EVENTS, NUM_ASSIGNABLE_LEDS, NUM_LATCHED_SWITCHES)
        {
            // As in rev A, each assignment is cast back to its concrete type, so the property
            // stays interface-typed while the array holds ViewModel instances.
            AddChildren(
                new ViewModel[]
                {
                    (OperatingLevel = new CompensatedOperatingLevelViewModel()) as CompensatedOperatingLevelViewModel,
                    (Ownership = new CompensatedDeviceOwnershipViewModel()) as CompensatedDeviceOwnershipViewModel,
                    (Channels = new CompensatedChannelsViewModel(numDigitalOutputs)) as CompensatedChannelsViewModel
                });
        }
    }
}
