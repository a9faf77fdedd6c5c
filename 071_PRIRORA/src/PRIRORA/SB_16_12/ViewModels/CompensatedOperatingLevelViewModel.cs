/*
 * Offers operating level selection: a fixed list of allowed levels plus one integer control bound
 * to the device parameter named in its attribute. The list is copied from OperatingLevels.Values
 * once, at construction. Value is the only child passed to AddChildren.
 */
#region

using System.Collections.ObjectModel;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using SB_16_12.ViewModels;

#endregion

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Operating Level selection
    /// </summary>
    public sealed class CompensatedOperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        #region IOperatingLevel

        /// <summary>
        /// Collection of supported operating levels
        /// </summary>
        public ReadOnlyObservableCollection<int> SupportedValues
        {
            get { return _supportedValues; }
        }

        /// <summary>
        /// OperatingLevel VM. Serializable. ID = CompensatedDeviceParameterId.DeviceIdAttribute
        /// </summary>
        [CompensatedDeviceControl("OperatingLevelValue", CompensatedDeviceParameterId.DeviceIdAttribute)]
        public RealAsIntAssignerControlViewModel Value { get; private set; }

        #endregion


        public CompensatedOperatingLevelViewModel()
        {
            // The ObservableCollection constructor copies the source values, so later changes to
            // OperatingLevels.Values are not seen here. Nothing in this class adds to the copy.
            _supportedValues =
                new ReadOnlyObservableCollection<int>(
                    new ObservableCollection<int>(TempestDante.IODevice.ViewModels.OperatingLevels.Values));

            // SupportedValues is not passed to AddChildren, only the Value control is.
            this.AddChildren(
                this.Value = new RealAsIntAssignerControlViewModel());
        }

        #region Data

        private readonly ReadOnlyObservableCollection<int> _supportedValues; 

        #endregion
    }
}
