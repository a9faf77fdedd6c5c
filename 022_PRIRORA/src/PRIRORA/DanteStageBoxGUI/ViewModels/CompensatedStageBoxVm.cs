/*
 * Builds the base view model for a compensated Dante stage box. The constructor creates fixed-size
 * fan, PSU and temperature-sensor collections, plus the operating level, auto-pad switch,
 * ownership and channel view models, and registers every one as a child. Each is exposed through a
 * property whose attribute names the component or compensated device parameter it binds. Every
 * setter is private and only the constructor calls it, so these children are created once and
 * never replaced.
 */
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using Annotations;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using global::DanteStageBoxGUI.ViewModels;

    /// <summary>
    /// The Dante StageBox view model base.
    /// </summary>
    public abstract class CompensatedStageBoxVm : DanteDeviceViewModel, IOwnable, IHasChannels, IHasFans, IHasPsus, IHasTemperatureSensors, IHasAutoPad, IHasOperatingLevel
    {
        /// <summary>
        /// The backing fields below are written only through their private setters inside the
        /// constructor. No other code in this class changes them after construction.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private ReadOnlyObservableCollection<FanViewModel> fans;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel autoPadEnable;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private IOperatingLevel operatingLevel;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private ReadOnlyObservableCollection<PsuViewModel> psus;

        /// <summary>
        /// Holds the seven sensor view models built in the constructor.
        /// </summary>
        [SuppressMessage(
            "ReSharper",
            "InconsistentNaming",
            Justification = "Wrapped in backticks")]
        private ReadOnlyObservableCollection<TemperatureSensorViewModel> temperatureSensors;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private IChannelsVm channels;

        /// <summary>
        /// Holds a CompensatedDeviceOwnershipViewModel, typed through its interface.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private IOwnership ownership;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompensatedStageBoxVm"/> class.
        /// </summary>
        /// <param name="numInputs">
        /// The number of inputs.
        /// </param>
        protected CompensatedStageBoxVm(int numInputs)
        {
            // Two fans are built. The factory copies the value that BuildCollection passes in into
            // each item's Number, so the numbering comes from that helper.
            this.Fans = BuildCollection(2, deviceId => new FanViewModel { Number = deviceId });
            this.Psus = BuildCollection(2, deviceId => new PsuViewModel { Number = deviceId });
            // Seven temperature sensors are built, against two fans and two PSUs. Changing a count
            // here changes how many children AddChildren registers below.
            this.TemperatureSensors = BuildCollection(7, deviceId => new TemperatureSensorViewModel { Number = deviceId });

            // The three collections are registered before the single controls.
            this.AddChildren(this.Fans);
            this.AddChildren(this.Psus);
            this.AddChildren(this.TemperatureSensors);

            // Each assignment expression has the property's interface type, so the as casts turn
            // it back into the concrete type just created. They cannot yield null, because each
            // object is built on the same line. numInputs goes straight to the channels view
            // model.
            this.AddChildren(
                (this.OperatingLevel = new CompensatedOperatingLevelViewModel()) as CompensatedOperatingLevelViewModel,
                this.AutoPadEnable = new LedSwitchAssignerControlViewModel(),
                (this.Ownership = new CompensatedDeviceOwnershipViewModel()) as CompensatedDeviceOwnershipViewModel,
                (this.Channels = new CompensatedChannelsVm(numInputs)) as CompensatedChannelsVm);
        }

        /// <summary>
        /// Gets the regular.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => this.Index + 1;

        /// <summary>
        /// Gets the operating level.
        /// </summary>
        [AssignableComponent(nameof(OperatingLevel))]
        public IOperatingLevel OperatingLevel
        {
            get => this.operatingLevel;
            private set => this.operatingLevel = value;
        }

        /// <summary>
        /// Gets the auto pad enable.
        /// </summary>
        [AssignableCompensatedDeviceControl(nameof(AutoPadEnable), CompensatedDeviceParameterId.AutoPadEnable)]
        public LedSwitchAssignerControlViewModel AutoPadEnable
        {
            // AutoPadEnable binds a compensated device parameter id directly, unlike the
            // properties exposed with AssignableComponent.
            get => this.autoPadEnable;
            private set => this.autoPadEnable = value;
        }

        /// <summary>
        /// Gets the ownership.
        /// </summary>
        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership
        {
            get => this.ownership;
            private set => this.ownership = value;
        }

        /// <summary>
        /// Gets the fans.
        /// </summary>
        [AssignableComponent(nameof(Fans))]
        public ReadOnlyObservableCollection<FanViewModel> Fans
        {
            get => this.fans;
            private set => this.fans = value;
        }

        /// <summary>
        /// Gets the psus.
        /// </summary>
        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus
        {
            // Exposed under the component name PSUs rather than the property name.
            get => this.psus;
            private set => this.psus = value;
        }

        /// <summary>
        /// Gets the temperatures.
        /// </summary>
        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors
        {
            // Exposed under the component name Temperatures rather than the property name.
            get => this.temperatureSensors;
            private set => this.temperatureSensors = value;
        }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        [AssignableComponent(nameof(Channels))]
        public IChannelsVm Channels
        {
            // Returns the CompensatedChannelsVm sized by the constructor's numInputs argument.
            get => this.channels;
            private set => this.channels = value;
        }
    }
}
