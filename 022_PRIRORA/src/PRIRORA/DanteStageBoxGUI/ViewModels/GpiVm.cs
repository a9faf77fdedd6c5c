namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using Annotations;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;

    /// <summary>
    /// The gpi vm.
    /// </summary>
    [ScopeNamePrefix("Input.")]
    public class GpiVm : ContainerViewModel, IGpiVm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GpiVm"/> class.
        /// </summary>
        public GpiVm()
        {
            // The input control is created and registered in one step, so GpInput is never null
            // after construction.
            this.AddChildren(this.GpInput = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Gets or sets the GPI number.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int GpiNumber { get; set; }

        /// <summary>
        /// Gets the GPI Input.
        /// </summary>
        [AssignableGpiInputControl("State", GpiInputParameterId.State)]
        public LedSwitchAssignerControlViewModel GpInput { get; private set; }
    }
}
