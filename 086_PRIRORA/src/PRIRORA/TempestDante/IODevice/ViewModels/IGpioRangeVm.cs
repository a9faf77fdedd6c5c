/*
 * Groups the GPI and GPO view models into two read-only observable collections.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IGpioRangeVm
    {
        ReadOnlyObservableCollection<IGpiVm> Gpis { get; }

        ReadOnlyObservableCollection<IGpoVm> Gpos { get; }
    }
}
