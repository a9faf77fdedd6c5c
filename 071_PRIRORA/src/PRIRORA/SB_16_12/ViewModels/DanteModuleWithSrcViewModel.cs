/*
 * Models the Dante module slot that has a sample rate converter switch, under the scope prefix
 * "DanteModuleWithSrc.". It holds a Number that serves as the scope index, an availability LED and
 * a switch bound to the Src parameter, and the constructor adds both controls as children.
 * Implementing IDanteModuleVm lets it sit in the same Modules collection as plain modules.
 */
#region

using System.Xml.Serialization;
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
    [ScopeNamePrefix("DanteModuleWithSrc.")]
    public class DanteModuleWithSrcViewModel : ContainerViewModel,
        IDanteModuleWithSrcVm,
        IDanteModuleVm
    {
        private int _number;

        /// <summary>
        /// Setting Number raises no change notification. It is assigned in DanteModulesViewModel's
        /// initializer, which also uses this value to decide that this type is created.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        private LedAssignerControlViewModel _isFitted;

        // Options
        [DanteModuleWithSrcControl("IsFitted", DanteModuleWithSrcParameterId.AvailabilityAttribute)]
        public LedAssignerControlViewModel IsFitted
        {
            get { return _isFitted; }
            private set { _isFitted = value; }
        }

        private LedSwitchAssignerControlViewModel _srcEnabled;

        [DanteModuleWithSrcControl("SrcEnabled", DanteModuleWithSrcParameterId.Src)]
        public LedSwitchAssignerControlViewModel SrcEnabled
        {
            get { return _srcEnabled; }
            private set { _srcEnabled = value; }
        }


        /// <summary>
        /// The same AddChildren call creates both controls and assigns them to their properties.
        /// </summary>
        public DanteModuleWithSrcViewModel()
        {
            this.AddChildren(
                IsFitted = new LedAssignerControlViewModel(),
                SrcEnabled = new LedSwitchAssignerControlViewModel());
        }
    }
}
