/*
 * Builds fixed, read-only collections of GPIO input and output view models, numbered from 1, and
 * registers each one as a child. The constructor fills both collections first and then adds their
 * items as children. One ownership flag picks the concrete output type when the items are created
 * and again when they are cast. The labeller gets each number with true for inputs and false for
 * outputs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels {
    public class GpioRangeViewModel : ContainerViewModel, IGpioRangeVm {
        private ReadOnlyObservableCollection<IGpiVm> _gpis;
        private ReadOnlyObservableCollection<IGpoVm> _gpos;

        public GpioRangeViewModel(ushort gpioInputCount, ushort gpioOutputCount, bool gpioOutputsHaveOwnership,
            Func<int, bool, string> gpioLabeller) {
            CreateGpios(gpioInputCount, gpioOutputCount, gpioOutputsHaveOwnership, gpioLabeller);
            // Must run after CreateGpios, since Gpis is null until then.
            AddChildren(Gpis.Cast<GpioInputViewModel>());
            // This branch must match the one in CreateGpios, or Cast throws InvalidCastException
            // on the first output.
            if (gpioOutputsHaveOwnership)
                AddChildren(Gpos.Cast<GpioOutputViewModel>());
            else
                AddChildren(Gpos.Cast<GpioOutputWithoutOwnershipViewModel>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IGpiVm> Gpis {
            get => _gpis;
            private set => _gpis = value;
        }

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IGpoVm> Gpos {
            get => _gpos;
            private set => _gpos = value;
        }

        /// <summary>
        /// With inputCount 3, Enumerable.Range(1, 3) yields 1, 2, 3, giving GpiNumber 1 to 3. A
        /// count of 0 yields empty collections. A null labeller passes a null label to each item.
        /// </summary>
        private void CreateGpios(ushort inputCount, ushort outputCount, bool outputsHaveOwnership, Func<int, bool, string> labeller) {
            Gpis = new ReadOnlyObservableCollection<IGpiVm>(
                new ObservableCollection<IGpiVm>(Enumerable.Range(1, inputCount)
                    .Select((number) => new GpioInputViewModel(labeller?.Invoke(number, true)) { GpiNumber = number }).ToArray()
                )
            );
            // With outputCount 2 and ownership, this creates two GpioOutputViewModel items
            // numbered 1 and 2. Without ownership, it creates GpioOutputWithoutOwnershipViewModel
            // items instead.
            if (outputsHaveOwnership)
                Gpos = new ReadOnlyObservableCollection<IGpoVm>(
                    new ObservableCollection<IGpoVm>(Enumerable.Range(1, outputCount)
                        .Select((number) => new GpioOutputViewModel(labeller?.Invoke(number, false)) { GpoNumber = number }).ToArray()
                    )
                );
            else
                Gpos = new ReadOnlyObservableCollection<IGpoVm>(
                    new ObservableCollection<IGpoVm>(Enumerable.Range(1, outputCount)
                        .Select((number) => new GpioOutputWithoutOwnershipViewModel(labeller?.Invoke(number, false)) { GpoNumber = number }).ToArray()
                    )
                );
        }
    }
}
