using System.Collections.ObjectModel;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.A32.ViewModels
{
    /// <summary>
    /// The A32 view model, written as the A16.D16 one from the A32 driver's device specification:
    /// 32 analogue inputs (none with mic, no line gain) and 32 outputs, no AES channels and no GPIO,
    /// one temperature sensor and two supplies.
    /// </summary>
    [DeviceClassification("A32", false)]
    [ScopeNamePrefix("NetIoA32.")]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    public class A32_ViewModel : MixedFormatStageBoxViewModel, IHasPsus, IHasOperatingLevel, IHasChannels
    {
        public A32_ViewModel()
            : this(32, 32)
        {
        }

        private A32_ViewModel(ushort analogueInputs, ushort analogueOutputs)
        {
            Psus = BuildCollection(2, index => new PsuViewModel { Number = index });
            TemperatureSensors = BuildCollection(1, index => new TemperatureSensorViewModel { Number = index });

            AddChildren(Psus);
            AddChildren(TemperatureSensors);

            AddChildren(
                (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
                (Ownership = new DeviceOwnershipWithChannelsViewModel()) as DeviceOwnershipWithChannelsViewModel,
                (Channels = new AnalogueChannelsViewModel(analogueInputs, analogueOutputs, new ushort[0], false)) as AnalogueChannelsViewModel
                );
        }

        [ScopeRegularSpecifierProperty]
        public int Regular
        {
            get { return Index + 1; }
        }

        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }
    }
}
