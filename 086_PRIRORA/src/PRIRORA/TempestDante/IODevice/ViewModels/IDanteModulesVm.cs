/*
 * Exposes the module view models as a read-only observable collection.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IDanteModulesVm
    {
        ReadOnlyObservableCollection<IDanteModuleVm> Modules { get; }
    }
}
