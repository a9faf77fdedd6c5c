/*
 * Exposes the operating level as an assignable integer control bound to
 * DeviceParameterId.OperatingLevelValue. Alongside it sits a read-only list of the permitted
 * levels, taken from OperatingLevels.Values at construction. Only Value is registered as a child.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.MixedFormatStageBox.ViewModels {
    public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel {
        private readonly ReadOnlyObservableCollection<int> _supportedValues;
        private RealAsIntAssignerControlViewModel _value;

        public OperatingLevelViewModel() {
            // ToArray copies the values once, and the read-only wrapper stops callers from adding
            // or removing entries.
            _supportedValues = new ReadOnlyObservableCollection<int>(
                new ObservableCollection<int>(OperatingLevels.Values.ToArray())
            );
            AddChildren(
                Value = new RealAsIntAssignerControlViewModel()
            );
        }

        public ReadOnlyObservableCollection<int> SupportedValues => _supportedValues;

        /// <summary>
        /// The global prefix is needed because this attribute lives in the
        /// MixedFormatStageBox.ViewModels namespace, not in the PRIRORA one used here.
        /// </summary>
        [global::MixedFormatStageBox.ViewModels.AssignableDeviceControlAttribute("OperatingLevelValue", DeviceParameterId.OperatingLevelValue)]
        public RealAsIntAssignerControlViewModel Value {
            get => _value;
            private set => _value = value;
        }
    }
}
