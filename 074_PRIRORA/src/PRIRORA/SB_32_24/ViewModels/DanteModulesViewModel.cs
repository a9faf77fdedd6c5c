/*
 * Builds a device's list of Dante expansion modules from a count, numbering them from 1. Module 2
 * is created as the SRC-capable variant and every other number as the plain module. The list is
 * wrapped read-only, and each entry is also registered as a child. With the default count of 0 the
 * list is empty and no children are added.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using System;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    ///     Dante modules
    /// </summary>
    public class DanteModulesViewModel : ContainerViewModel, IDanteModulesVm
    {
        private ReadOnlyObservableCollection<IDanteModuleVm> modules;

        public DanteModulesViewModel(int moduleCount = 0)
        {
            // For example, moduleCount 3 gives modules 1, 2 and 3, and only 2 is a
            // DanteModuleWithSrcViewModel; a count of 1 never reaches the SRC case. A negative
            // count makes Enumerable.Range throw.
            Modules = new ReadOnlyObservableCollection<IDanteModuleVm>(
                new ObservableCollection<IDanteModuleVm>(
                    Enumerable.Range(1, moduleCount).Select<int, IDanteModuleVm>(
                        moduleNumber => 
                        {
                            if (moduleNumber == 2)
                            {
                                return new DanteModuleWithSrcViewModel { Number = moduleNumber };
                            }
                            else
                            {
                                return new DanteModuleViewModel { Number = moduleNumber };
                            }
                        })));

            // Cast<ViewModel> checks each element as it is enumerated, so an entry that is not a
            // ViewModel would throw InvalidCastException here.
            AddChildren(Modules.Cast<ViewModel>());
        }

        [AssignableComponent("Modules")]
        public ReadOnlyObservableCollection<IDanteModuleVm> Modules { get => modules; private set => modules = value; }
    }
}
