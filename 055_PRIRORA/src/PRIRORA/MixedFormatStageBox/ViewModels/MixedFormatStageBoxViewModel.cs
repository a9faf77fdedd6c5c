/*
 * Abstract base for stage-box device view models. It adds a reset LED switch as a child and binds
 * it to DeviceParameterId.ResetDevice under the name "DeviceReset", so every derived device has
 * it.
 */
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels {
    public abstract class MixedFormatStageBoxViewModel : DanteDeviceViewModel, IResettable {
        private LedSwitchAssignerControlViewModel _reset;

        protected MixedFormatStageBoxViewModel() {
            AddChildren(
                Reset = new LedSwitchAssignerControlViewModel()
            );
        }

        [AssignableControl("DeviceReset", DeviceParameterId.ResetDevice)]
        public LedSwitchAssignerControlViewModel Reset {
            get => _reset;
            private set => _reset = value;
        }
    }
}
