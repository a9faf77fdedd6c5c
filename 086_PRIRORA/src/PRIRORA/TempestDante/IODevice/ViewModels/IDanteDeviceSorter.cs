/*
 * Sorter contract for the Dante device list: a change event, a description, and GetSortedNodes
 * over device view models.
 */
using System.Collections.Generic;

using PRIRORA.UIFramework.Sorter;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IDanteDeviceSorter : IGenericSorter<DanteDeviceSortParameter>
    {
        event System.EventHandler SorterParametersChanged;

        string Description { get; }

        IEnumerable<DanteDeviceViewModel> GetSortedNodes(IEnumerable<DanteDeviceViewModel> nodes);
    }
}
