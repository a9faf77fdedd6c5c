/*
 * Exposes the device's operating level as an integer control, together with the fixed list of
 * levels that control may take.
 */
using System.Collections.ObjectModel;

using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
  public sealed class CompensatedOperatingLevelViewModel :
    ContainerViewModel,
    IOperatingLevel
  {
    public CompensatedOperatingLevelViewModel()
    {
      // OperatingLevels.Values is copied once. No reference to this inner collection is kept, so
      // the read-only list cannot change after construction.
      var supportedValues = new ObservableCollection<int>(OperatingLevels.Values);
      var readOnlySupportedValues = new ReadOnlyObservableCollection<int>(supportedValues);
      SupportedValues = readOnlySupportedValues;

      AddChildren(
        Value = new RealAsIntAssignerControlViewModel()
      );
    }

    public ReadOnlyObservableCollection<int> SupportedValues { get; }

    [AssignableCompensatedDeviceControl("OperatingLevelValue", CompensatedDeviceParameterId.OperatingLevel)] public RealAsIntAssignerControlViewModel Value { get; private set; }
  }
}
