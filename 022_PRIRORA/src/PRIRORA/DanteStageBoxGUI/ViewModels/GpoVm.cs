namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using Annotations;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;

    /// <summary>
    /// The gpo vm.
    /// </summary>
    [ScopeNamePrefix("Output.")]
    public class GpoVm : ContainerViewModel, IGpoVm, IOwnable
    {
        /// <summary>
        /// The field is readonly and typed to the concrete class. Ownership exposes it only through
        /// the IOwnership interface.
        /// </summary>
        private readonly GpoOwnershipViewModel ownership;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpoVm"/> class.
        /// </summary>
        public GpoVm()
        {
            // The output control and its ownership view model are registered as children together.
            // Each GPO therefore carries its own ownership controls.
            this.AddChildren(
                this.GpOutput = new LedSwitchAssignerControlViewModel(),
                this.ownership = new GpoOwnershipViewModel());
        }

        /// <summary>
        /// Gets or sets the gpo number.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int GpoNumber { get; set; }

        /// <summary>
        /// Gets the GPO Output.
        /// </summary>
        [AssignableGpiOutputControl("State", GpiOutputParameterId.State)]
        public LedSwitchAssignerControlViewModel GpOutput { get; private set; }

        /// <summary>
        /// Gets the ownership.
        /// </summary>
        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership => this.ownership;
    }
}
