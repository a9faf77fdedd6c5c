/*
 * Builds the view model for a stage box device. The constructor creates each child view model
 * once, stores it in its property and passes it to AddChildren; the setters are private, so these
 * references stay fixed after construction. Assigner annotations on the properties give each child
 * a component or control name, and device-level controls also carry the DeviceParameterId they
 * stand for. The constructor fixes the hardware counts at two fans, two PSUs and seven temperature
 * sensors, while the derived class supplies the channel counts.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBoxGUI.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public abstract class StageBoxVm : DanteDeviceViewModel, IOwnable, INotifyPropertyChanged, IHasChannels, IHasGpio, IHasFans, IHasPsus, IHasTemperatureSensors, IHasAutoPad, IHasOperatingLevel, IHasRecalibrateAll, IHasDeviceProtect, IResettable
    {
        #region Fields

        private LedSwitchAssignerControlViewModel statusSync;
        private IOperatingLevel operatingLevel;

        private LedSwitchAssignerControlViewModel autoPadEnable;
        private LedSwitchAssignerControlViewModel recalibrateAll;
        private IOwnership ownership;

        private ReadOnlyObservableCollection<FanViewModel> fans;
        private ReadOnlyObservableCollection<PsuViewModel> psus;
        private ReadOnlyObservableCollection<TemperatureSensorViewModel> temperatureSensors;
        private IChannelsVm channels;
        private IGpioVm gpio;

        private LedAssignerControlViewModel deviceProtectMode;
        private LedSwitchAssignerControlViewModel reset;

        #endregion

        #region Constructors

        /// <summary>
        /// Both counts go straight to ChannelsVm; if numOutputs is left at its default, for example
        /// StageBoxVm(16), ChannelsVm receives 16 inputs and 0 outputs.
        /// </summary>
        protected StageBoxVm(int numInputs, int numOutputs = 0)
        {
            // The first argument is the element count, and each element's Number comes from the
            // value that BuildCollection passes to the lambda.
            Fans = BuildCollection(2, number => new FanViewModel { Number = number });
            Psus = BuildCollection(2, number => new PsuViewModel { Number = number });
            TemperatureSensors = BuildCollection(7, number => new TemperatureSensorViewModel { Number = number });

            AddChildren(Fans);
            AddChildren(Psus);
            AddChildren(TemperatureSensors);

            // Each property is set inside the argument list, so the instance that is stored is the
            // same one that is registered. Interface-typed properties are cast back to the
            // concrete class they were created as, because an assignment expression takes the
            // property's type.
            AddChildren(
                StageBoxSync = new LedSwitchAssignerControlViewModel(),
                (OperatingLevelViewModel)(OperatingLevel = new OperatingLevelViewModel()),

                AutoPadEnable = new LedSwitchAssignerControlViewModel(),
                RecalibrateAll = new LedSwitchAssignerControlViewModel(),

                (DeviceOwnershipViewModel)(Ownership = new DeviceOwnershipViewModel()),

                (ChannelsVm)(Channels = new ChannelsVm(numInputs, numOutputs)),
                (GpioVm)(Gpio = new GpioVm()),

                DeviceProtectMode = new LedAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel());
        }

        #endregion

        #region Properties

        /// <summary>
        /// This is computed from Index on each read by adding one, so Index 0 gives Regular 1; it
        /// has no backing field.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular { get { return Index + 1; } }

        /// <summary>
        /// The component is exposed under the name StatusSync, not under the property name
        /// StageBoxSync.
        /// </summary>
        [AssignableComponent("StatusSync")]
        public LedSwitchAssignerControlViewModel StageBoxSync
        {
            get { return statusSync; }
            private set { statusSync = value; }
        }

        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel
        {
            get { return operatingLevel; }
            private set { operatingLevel = value; }
        }

        /// <summary>
        /// AutoPadEnable and RecalibrateAll use the device-specific attribute, whose constructor
        /// accepts only a DeviceParameterId.
        /// </summary>
        [AssignableDeviceControl("AutoPadEnable", DeviceParameterId.AutoPadEnable)]
        public LedSwitchAssignerControlViewModel AutoPadEnable
        {
            get { return autoPadEnable; }
            private set { autoPadEnable = value; }
        }

        [AssignableDeviceControl("RecalibrateAll", DeviceParameterId.RecalibrateAll)]
        public LedSwitchAssignerControlViewModel RecalibrateAll
        {
            get { return recalibrateAll; }
            private set { recalibrateAll = value; }
        }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership
        {
            get { return ownership; }
            private set { ownership = value; }
        }

        /// <summary>
        /// Fans, PSUs and temperature sensors are exposed as read-only collections, so callers
        /// cannot add or remove items through these properties.
        /// </summary>
        [AssignableComponent("Fans")]
        public ReadOnlyObservableCollection<FanViewModel> Fans
        {
            get { return fans; }
            private set { fans = value; }
        }
        [AssignableComponent("PSUs")]

        public ReadOnlyObservableCollection<PsuViewModel> Psus
        {
            get { return psus; }
            private set { psus = value; }
        }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors
        {
            get { return temperatureSensors; }
            private set { temperatureSensors = value; }
        }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels
        {
            get { return channels; }
            private set { channels = value; }
        }

        [AssignableComponent("GPIO")]
        public IGpioVm Gpio
        {
            get { return gpio; }
            private set { gpio = value; }
        }

        /// <summary>
        /// DeviceProtect uses LedAssignerControlViewModel rather than the switch variant. Like
        /// DeviceReset, it is annotated with the base attribute directly while still naming a
        /// DeviceParameterId.
        /// </summary>
        [AssignableControl("DeviceProtect", DeviceParameterId.DeviceProtect)]
        public LedAssignerControlViewModel DeviceProtectMode
        {
            get { return deviceProtectMode; }
            private set { deviceProtectMode = value; }
        }

        [AssignableControl("DeviceReset", DeviceParameterId.DeviceReset)]
        public LedSwitchAssignerControlViewModel Reset
        {
            get { return reset; }
            private set { reset = value; }
        }

        #endregion
    }
}
