/*
 * Defines two view models for one Dante expansion module: a plain one with a fitted indicator, and
 * a variant that adds an SRC-enabled switch. Each registers its controls as children in its
 * constructor and carries a Number that DanteModulesViewModel sets after construction. That number
 * is marked as the scope index, and the two classes use different scope prefixes. Both implement
 * IDanteModuleVm, so one collection can hold either kind.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using SB_32_24.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    /// Base class that delivers properties relating to the expansion modules fitted 
    /// to the device. 
    /// </summary>
    [ScopeNamePrefix("DanteModule.")]
    public class DanteModuleViewModel : ContainerViewModel, IDanteModuleVm
    {
        private int number;
        private LedAssignerControlViewModel isFitted;

        public DanteModuleViewModel()
        {
            AddChildren(IsFitted = new LedAssignerControlViewModel());
        }

        /// <summary>
        /// Unlike the controls, Number has a public setter because it is assigned through an object
        /// initializer after construction; it serves as the index under the shared prefix.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number { get => number; set => number = value; }

        [DanteModuleControl("IsFitted", DanteModuleParameterId.Switch)]
        public LedAssignerControlViewModel IsFitted { get => isFitted; private set => isFitted = value; }
    }

    /// <summary>
    /// Base class that delivers properties relating to the expansion modules fitted 
    /// to the device. 
    /// </summary>
    [ScopeNamePrefix("DanteModuleWithSrc.")]
    public class DanteModuleWithSrcViewModel : ContainerViewModel, IDanteModuleWithSrcVm, IDanteModuleVm
    {
        private int number;
        private LedAssignerControlViewModel isFitted;
        private LedSwitchAssignerControlViewModel srcEnabled;

        public DanteModuleWithSrcViewModel()
        {
            AddChildren(IsFitted = new LedAssignerControlViewModel(), 
                        SrcEnabled = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// This plays the same role as in DanteModuleViewModel; DanteModulesViewModel creates this
        /// type only for module 2.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number { get => number; set => number = value; }

        [DanteModuleWithSrcControl("IsFitted", DanteModuleWithSrcParameterId.SourceName)]
        public LedAssignerControlViewModel IsFitted { get => isFitted; private set => isFitted = value; }
        [DanteModuleWithSrcControl("SrcEnabled", DanteModuleWithSrcParameterId.BacklightBrightness)]
        public LedSwitchAssignerControlViewModel SrcEnabled { get => srcEnabled; private set => srcEnabled = value; }
    }
}
