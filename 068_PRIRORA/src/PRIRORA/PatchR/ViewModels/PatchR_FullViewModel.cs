namespace PRIRORA.PatchR.ViewModels
{
    using MixedFormatStageBox.ViewModels;
    using NetworkTypes;
    using NetworkTypes.IODevice;
    using System.Collections.ObjectModel;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner.Annotations;

    /// <summary>
    /// The PatchR view model.
    /// </summary>
    [DeviceClassification("PatchR", false)]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    [ScopeNamePrefix("PatchR.")]
    public class PatchR_FullViewModel :
        MixedFormatStageBoxViewModel, IHasPsus, IHasOperatingLevel, IHasChannels, IHasAesChannels, IHasGpio
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRIRORA.PatchR.ViewModels.PatchR_FullViewModel"/> class.
        /// </summary>
        public PatchR_FullViewModel() :
            this(16, 16, Constants.AnalogueAudioChannelInputsWithMic, 16, 16, 4, 4)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRIRORA.PatchR.ViewModels.PatchR_FullViewModel"/> class.
        /// </summary>
        /// <param name="analogueInputs">The analogue inputs.</param>
        /// <param name="analogueOutputs">The analogue outputs.</param>
        /// <param name="analogueInputsWithMic">The analogue inputs with mic.</param>
        /// <param name="digitalInputs">The digital inputs.</param>
        /// <param name="digitalOutputs">The digital outputs.</param>
        /// <param name="gpioInputs">The gpio inputs.</param>
        /// <param name="gpioOutputs">The gpio outputs.</param>
        private PatchR_FullViewModel(
            ushort analogueInputs,
            ushort analogueOutputs,
            ushort[] analogueInputsWithMic,
            ushort digitalInputs,
            ushort digitalOutputs,
            ushort gpioInputs,
            ushort gpioOutputs)
        {
            // Two PSUs and one temperature sensor are fixed in code here rather than passed in, so
            // they do not vary with the audio or GPIO counts.
            this.Psus = DanteDeviceViewModel.BuildCollection(2, index => new PsuViewModel {Number = index});
            this.TemperatureSensors = DanteDeviceViewModel.BuildCollection(
                1,
                index => new TemperatureSensorViewModel {Number = index});

            // The collections are registered as children before the other components, and this
            // order matches the basic variant.
            this.AddChildren(this.Psus);
            this.AddChildren(this.TemperatureSensors);

            // Each component is held in a local so the same instance can be stored in its property
            // and then added as a child; without that add, the property would exist but would not
            // be registered as a child.
            var operatingLevel = new OperatingLevelViewModel();
            this.OperatingLevel = operatingLevel;
            var ownership = new DeviceOwnershipWithChannelsAndGposViewModel();
            this.Ownership = ownership;
            // With 16 inputs and 16 outputs, the channels that accept a mic input come from a
            // shared constant table, and the final argument is passed as false.
            var channels = new AnalogueChannelsViewModel(
                analogueInputs,
                analogueOutputs,
                analogueInputsWithMic,
                false);
            this.Channels = channels;
            var aesChannels = new DigitalChannelsViewModel(
                digitalInputs,
                digitalOutputs);
            this.AesChannels = aesChannels;
            // Every GPIO line is labelled by its number alone, so input 3 and output 3 are both
            // shown as "Patch 3", and the second argument is ignored.
            var gpio = new GpioViewModel(
                gpioInputs,
                gpioOutputs,
                false,
                (p, _) => $"Patch {p}");
            this.Gpio = gpio;

            // All components are added in a single call once every property has been set, so no
            // child is registered before its property is assigned.
            this.AddChildren(
                operatingLevel,
                ownership,
                channels,
                aesChannels,
                gpio);
        }

        /// <summary>
        /// Gets the regular.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => this.Index + 1;

        /// <summary>
        /// Gets the operating level.
        /// </summary>
        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        /// <summary>
        /// Gets the ownership.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }

        /// <summary>
        /// Gets the aes channels.
        /// </summary>
        [AssignableComponent("AesChannels")]
        public IAesChannelsVm AesChannels { get; private set; }

        /// <summary>
        /// Gets the gpio.
        /// </summary>
        [AssignableComponent("GPIO")]
        public IGpioVm Gpio { get; private set; }

        /// <summary>
        /// Gets the psus.
        /// </summary>
        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        /// <summary>
        /// Gets the temperature sensors.
        /// </summary>
        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }
    }
}
