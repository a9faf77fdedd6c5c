/*
 * Exposes an operating level as an integer-valued control together with the fixed list of levels
 * it may take. The supported list is copied from OperatingLevels.Values once at construction and
 * wrapped read-only, so callers can read it but not change it. The value control is created and
 * registered as the only child.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.TempestDante.IODevice.ViewModels;
using SB_32_24.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    ///     A minimalist interface implementation to pull together operating levels in a common UI.
    /// </summary>
    public sealed class CompensatedOperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        private readonly ReadOnlyObservableCollection<int> supportedValues;
        private RealAsIntAssignerControlViewModel value;

        public CompensatedOperatingLevelViewModel()
        {
            // The inner ObservableCollection is reachable only through this wrapper, so the list
            // does not change after construction.
            supportedValues = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(OperatingLevels.Values));

            AddChildren(Value = new RealAsIntAssignerControlViewModel());
        }

        public ReadOnlyObservableCollection<int> SupportedValues
        {
            get
            {
                return supportedValues;
            }
        }

        [CompensatedDeviceControl("OperatingLevelValue", CompensatedDeviceParameterId.ClockSelect)]
        public RealAsIntAssignerControlViewModel Value { get => value; private set => this.value = value; }
    }
}
