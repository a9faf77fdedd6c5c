/*
 * Builds the view model for a stage box classified as A16.D16. The constructor creates two PSU
 * entries, one temperature sensor, and the operating-level, ownership, analogue channel, AES
 * channel and GPIO components, and registers each one as a child of the base view model. Each
 * component is exposed through a read-only property marked as an assignable component, and Regular
 * derives the device's scope specifier from its Index.
 */
using System;
using System.Collections.ObjectModel;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.A16_D16.ViewModels
{
    [DeviceClassification("A16.D16", false)]
    [ScopeNamePrefix("NetIoA16D16.")]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    public class A16_D16_ViewModel : MixedFormatStageBoxViewModel, IHasPsus, IHasOperatingLevel, IHasChannels, IHasAesChannels, IHasGpio
    {
        /// <summary>
        /// Passes this model's fixed sizes to the private overload: 16 network meter points, 16 GP
        /// pins, 16 high-speed meter points, 16 serial data points and 4 output levels for each DIO
        /// bank.
        /// </summary>
        public A16_D16_ViewModel()
            : this(16, 16, Constants.AnalogueAudioChannelInputsWithMic, 16, 16, 4, 4)
        {
        }

        private A16_D16_ViewModel(ushort networkMeterPoints, ushort gpPins, ushort[] analogueAudioChannelInputs, ushort highSpeedMeterPoints, ushort serialDataPoints, ushort dio1OutputLevels, ushort dio2OutputLevels)
        {
            // BuildCollection takes a count and a factory that receives each item's index, which
            // becomes that item's Number.
            Psus = BuildCollection(2, index => new PsuViewModel { Number = index });

            TemperatureSensors = BuildCollection(1, index => new TemperatureSensorViewModel { Number = index });

            AddChildren(Psus);
            AddChildren(TemperatureSensors);

            // Each property is assigned inside the argument list. The assignment's value has the
            // property's interface type, so the as cast gives AddChildren the concrete view model,
            // and it cannot yield null because that type was just constructed.
            AddChildren(
                (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
                (Ownership = new DeviceOwnershipWithChannelsAndGposViewModel()) as DeviceOwnershipWithChannelsAndGposViewModel,
                (Channels = new AnalogueChannelsViewModel(networkMeterPoints, gpPins, analogueAudioChannelInputs, false)) as AnalogueChannelsViewModel,
                (AesChannels = new DigitalChannelsViewModel(highSpeedMeterPoints, serialDataPoints)) as DigitalChannelsViewModel,
                (Gpio = new GpioViewModel(dio1OutputLevels, dio2OutputLevels, true, (Func<int, bool, string>)null)) as GpioViewModel
                );
        }

        [ScopeRegularSpecifierProperty]
        public int Regular
        {
            get
            {
                // Index 0 gives Regular 1, and Index 3 gives Regular 4.
                return Index + 1;
            }
        }

        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }

        [AssignableComponent("AesChannels")]
        public IAesChannelsVm AesChannels { get; private set; }

        [AssignableComponent("GPIO")]
        public IGpioVm Gpio { get; private set; }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }
    }
}
