/*
 * Builds the read-only list of Dante module view models, numbered 1 to moduleCount, and passes the
 * same instances to AddChildren. Module number 2 alone is created as the SRC variant; every other
 * number gets the plain module.
 */
#region

using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

#endregion


namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// View Model used for viewing a collection of DanteModuleViewModels  
    /// </summary>
    public class DanteModulesViewModel : ContainerViewModel, IDanteModulesVm
    {
        #region IDanteModulesVm Members

        [AssignableComponent("Modules")]
        public ReadOnlyObservableCollection<IDanteModuleVm> Modules
        {
            get { return _danteModules; }
            private set { _danteModules = value; }
        }

        #endregion


        public DanteModulesViewModel(int moduleCount = 0)
        {
            // For example, moduleCount 3 gives plain module 1, SRC module 2 and plain module 3. A
            // count of 1 gives no SRC module, 0 gives an empty list, and a negative count makes
            // Range throw.
            var modules = new ObservableCollection<IDanteModuleVm>(
                Enumerable.Range(1, moduleCount)
                          .Select(number =>
                              (number == 2) ? (IDanteModuleVm) new DanteModuleWithSrcViewModel {Number = number} :
                                  new DanteModuleViewModel {Number = number}));

            this.Modules = new ReadOnlyObservableCollection<IDanteModuleVm>(modules);
            // The instances passed to AddChildren are the same ones exposed through Modules.
            this.AddChildren(modules.Cast<ViewModel>());
        }


        #region Data

        private ReadOnlyObservableCollection<IDanteModuleVm> _danteModules;

        #endregion
    }
}
