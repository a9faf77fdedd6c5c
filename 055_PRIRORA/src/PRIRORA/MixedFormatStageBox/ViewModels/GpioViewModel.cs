/*
 * Combines a GPIO range with two LED switch controls: Lock, which starts off, and Fitted, which
 * starts on. All three are added as children in one call. With the default arguments the range has
 * no inputs or outputs, outputs have ownership and there is no labeller.
 */
using System;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.MixedFormatStageBox.ViewModels {
    public class GpioViewModel : ContainerViewModel, IGpioVm, INotifyPropertyChanged {
        private readonly GpioRangeViewModel _gpioRangeViewModel;
        private LedSwitchAssignerControlViewModel _lock;
        private LedSwitchAssignerControlViewModel _fitted;

        public GpioViewModel(ushort gpioInputCount = 0, ushort gpioOutputCount = 0, bool gpioOutputsHaveOwnership = true,
            Func<int, bool, string> gpioLabeller = null) {
            // The assignments inside the argument list run before AddChildren, so the field and
            // both properties are already set when the children are registered.
            AddChildren(
                _gpioRangeViewModel = new GpioRangeViewModel(gpioInputCount, gpioOutputCount, gpioOutputsHaveOwnership, gpioLabeller),
                Lock = new LedSwitchAssignerControlViewModel { BoolLedState = false },
                Fitted = new LedSwitchAssignerControlViewModel { BoolLedState = true }
            );
        }

        [AssignableComponent("IO")]
        public IGpioRangeVm GpioAll => _gpioRangeViewModel;

        /// <summary>
        /// True only if at least one output implements IOwnable. With zero outputs this is false
        /// even when the ownership flag was true.
        /// </summary>
        public bool HasOwnership => GpioAll.Gpos.Any(gpo => gpo is IOwnable);

        public LedSwitchAssignerControlViewModel Lock {
            get => _lock;
            private set => _lock = value;
        }

        public LedSwitchAssignerControlViewModel Fitted {
            get => _fitted;
            private set => _fitted = value;
        }
    }
}
