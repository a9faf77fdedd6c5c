/*
 * Exposes the input channel switches as a read-only observable collection.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IChannelSwitchesVm
    {
        ReadOnlyObservableCollection<IChannelSwitchVm> Inputs { get; }
    }
}
