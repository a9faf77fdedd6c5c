/*
 * Groups one GPIO range view model with a Fitted indicator that starts with BoolLedState set to
 * true. HasOwnership reports whether any GPO in that range implements IOwnable.
 */
using System.Linq;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class GpioVm : ContainerViewModel, IGpioVm
    {
        private readonly GpioRangeVm _gpioRangeVm;

        public GpioVm()
        {
            AddChildren(_gpioRangeVm = new GpioRangeVm(), Fitted = new LedSwitchAssignerControlViewModel { BoolLedState = true});  

        }

        [AssignableComponent("IO")]
        public IGpioRangeVm GpioAll { get { return _gpioRangeVm; } }

        /// <summary>
        /// This returns false when the range has no GPOs.
        /// </summary>
        public bool HasOwnership { get { return GpioAll.Gpos.Any(gpo => gpo is IOwnable); } }


        public LedSwitchAssignerControlViewModel Fitted { get; private set; }

    }
}
