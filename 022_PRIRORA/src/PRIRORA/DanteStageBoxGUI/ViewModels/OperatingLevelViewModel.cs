/*
 * Exposes the operating-level device parameter as an integer control, together with the list of
 * levels offered for it. The list is copied from OperatingLevels.Values once, in the constructor,
 * and wrapped read-only.
 */
using System.Collections.ObjectModel;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
  public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel
  {
    private readonly ReadOnlyObservableCollection<int> _supportedValues;

    public OperatingLevelViewModel()
    {
      // ObservableCollection copies the values, so SupportedValues is a snapshot taken at
      // construction.
      _supportedValues = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(OperatingLevels.Values));
      this.AddChildren(Value = new RealAsIntAssignerControlViewModel());
    }

    public ReadOnlyObservableCollection<int> SupportedValues => _supportedValues;

    [AssignableDeviceControl("OperatingLevelValue", DeviceParameterId.OperatingLevel)]
    public RealAsIntAssignerControlViewModel Value { get; private set; }
  }
}
