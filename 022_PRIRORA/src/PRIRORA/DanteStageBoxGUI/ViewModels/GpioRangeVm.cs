namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;

    /// <summary>
    /// The gpio range vm.
    /// </summary>
    public class GpioRangeVm : ContainerViewModel, IGpioRangeVm
    {
        /// <summary>
        /// The number of GPIs and of GPOs.
        /// </summary>
        public const int GpioCount = 4;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private ReadOnlyObservableCollection<IGpiVm> gpis;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private ReadOnlyObservableCollection<IGpoVm> gpos;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpioRangeVm"/> class.
        /// </summary>
        public GpioRangeVm()
        {
            // The GPIs and GPOs must be built before AddChildren, because the Cast calls read the
            // Gpis and Gpos collections.
            this.BuildGpios();

            // Cast to the concrete types will throw if a collection ever holds another
            // implementation of IGpiVm or IGpoVm. BuildGpios only creates GpiVm and GpoVm.
            this.AddChildren(this.Gpis.Cast<GpiVm>());
            this.AddChildren(this.Gpos.Cast<GpoVm>());
        }

        /// <summary>
        /// Gets the gpis.
        /// </summary>
        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IGpiVm> Gpis
        {
            get => this.gpis;
            private set => this.gpis = value;
        }

        /// <summary>
        /// Gets the gpos.
        /// </summary>
        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IGpoVm> Gpos
        {
            get => this.gpos;
            private set => this.gpos = value;
        }

        /// <summary>
        /// Numbers run from 1 to GpioCount. With GpioCount = 4 the inputs and the outputs are each
        /// numbered 1, 2, 3, 4. The number is used as the scope index.
        /// </summary>
        private void BuildGpios()
        {
            // Create collections of referring GPI and GPOs
            this.Gpis = new ReadOnlyObservableCollection<IGpiVm>(
                new ObservableCollection<IGpiVm>(
                    Enumerable.Range(1, GpioCount).Select(number => new GpiVm { GpiNumber = number })
                        .ToArray()));

            this.Gpos = new ReadOnlyObservableCollection<IGpoVm>(
                new ObservableCollection<IGpoVm>(
                    Enumerable.Range(1, GpioCount).Select(number => new GpoVm { GpoNumber = number }).ToArray()));
        }
    }
}
