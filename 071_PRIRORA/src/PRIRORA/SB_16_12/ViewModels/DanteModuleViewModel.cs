/*
 * Models one Dante module slot under the scope prefix "DanteModule.". It holds a Number that
 * serves as the scope index and one LED that reports availability, and the constructor creates
 * that LED and adds it as a child.
 */
#region

using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using SB_16_12.ViewModels;

#endregion


namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Page Dante Modules &amp; Options
    /// </summary>
    [ScopeNamePrefix("DanteModule.")]
    public class DanteModuleViewModel : ContainerViewModel, IDanteModuleVm
    {
        private int _number;

        /// <summary>
        /// Setting Number raises no change notification. DanteModulesViewModel sets it in an object
        /// initializer right after construction.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        private LedAssignerControlViewModel _isFitted;

        // Options
        [DanteModuleControl("IsFitted", DanteModuleParameterId.AvailabilityAttribute)]
        public LedAssignerControlViewModel IsFitted
        {
            get { return _isFitted; }
            private set { _isFitted = value; }
        }


        public DanteModuleViewModel()
        {
            this.AddChildren(
                IsFitted = new LedAssignerControlViewModel());
        }
    }
}
