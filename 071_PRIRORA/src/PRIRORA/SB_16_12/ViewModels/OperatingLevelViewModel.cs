using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using SB_16_12.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// View model for the analog-to-digital converter's operating level on SuperBOB devices.
    /// </summary>
    public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        /// <summary>
        /// Built once per instance from OperatingLevels.Values and wrapped read-only, so callers
        /// can observe the list but never add or remove levels.
        /// </summary>
        private readonly ReadOnlyObservableCollection<int> m_observableIntValues =
            new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(OperatingLevels.Values));

        /// <inheritdoc />
        public ReadOnlyObservableCollection<int> SupportedValues => m_observableIntValues;

        /// <inheritdoc />
        [DeviceControl("OperatingLevelValue", DeviceParameterId.DeviceIdAttribute)]
        public RealAsIntAssignerControlViewModel Value { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperatingLevelViewModel"/> class.
        /// </summary>
        public OperatingLevelViewModel()
        {
            // Value is the only child; the list of supported levels is held outside the child
            // tree.
            AddChildren(
                new[]
                {
                    Value = new RealAsIntAssignerControlViewModel()
                });
        }
    }
}
