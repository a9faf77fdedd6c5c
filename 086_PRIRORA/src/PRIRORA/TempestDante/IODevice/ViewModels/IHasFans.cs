/*
 * Marks a view model that exposes its fan view models as a read-only observable collection.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasFans
    {
        ReadOnlyObservableCollection<FanViewModel> Fans { get; }
    }
}
