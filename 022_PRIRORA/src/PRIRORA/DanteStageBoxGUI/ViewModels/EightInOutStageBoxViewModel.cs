namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using NetworkTypes;
    using NetworkTypes.IODevice;
    using UIFramework.Assigner.Annotations;

    /// <summary>
    /// The stage box that has 8 inputs and 8 outputs.
    /// </summary>
    [ScopeNamePrefix("NetIoStageBoxEightInOut.")]
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    public sealed class EightInOutStageBoxViewModel : StageBoxVm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EightInOutStageBoxViewModel"/> class.
        /// </summary>
        public EightInOutStageBoxViewModel()
            : base(8, 8)
        {
        }

        /// <summary>
        /// Gets a user-friendly classification string.
        /// </summary>
        protected override string UserFriendlyClassification => "SB 8.8";
    }
}
