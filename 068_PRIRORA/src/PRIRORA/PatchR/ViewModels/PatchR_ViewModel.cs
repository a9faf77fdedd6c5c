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
    public class PatchR_ViewModel :
        MixedFormatStageBoxViewModel, IHasPsus, IHasOperatingLevel, IHasGpio
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRIRORA.PatchR.ViewModels.PatchR_ViewModel"/> class.
        /// </summary>
        public PatchR_ViewModel() :
            this(4, 4)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRIRORA.PatchR.ViewModels.PatchR_ViewModel"/> class.
        /// </summary>
        /// <param name="gpioInputs">The gpio inputs.</param>
        /// <param name="gpioOutputs">The gpio outputs.</param>
        private PatchR_ViewModel(
            ushort gpioInputs,
            ushort gpioOutputs)
        {
            // These are the same two PSUs and one temperature sensor as in the full variant, so
            // any change should be made in both places.
            this.Psus = DanteDeviceViewModel.BuildCollection(2, index => new PsuViewModel {Number = index});
            this.TemperatureSensors = DanteDeviceViewModel.BuildCollection(
                1,
                index => new TemperatureSensorViewModel {Number = index});

            this.AddChildren(this.Psus);
            this.AddChildren(this.TemperatureSensors);

            // This variant has no audio channels, yet it uses the same ownership type, which
            // covers channels and GPOs, as the full variant.
            var operatingLevel = new OperatingLevelViewModel();
            this.OperatingLevel = operatingLevel;
            var ownership = new DeviceOwnershipWithChannelsAndGposViewModel();
            this.Ownership = ownership;
            // With the default 4 inputs and 4 outputs, lines are labelled from their number only,
            // such as "Patch 1", and the second lambda argument is discarded.
            var gpio = new GpioViewModel(
                gpioInputs,
                gpioOutputs,
                false,
                (p, _) => $"Patch {p}");
            this.Gpio = gpio;

            // Only operating level, ownership and GPIO are added here, which matches the three
            // component properties this type exposes.
            this.AddChildren(
                operatingLevel,
                ownership,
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
