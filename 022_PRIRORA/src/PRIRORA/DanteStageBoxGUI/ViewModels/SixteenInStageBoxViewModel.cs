/*
 * Declares the 16-input stage box variant: it passes 16 to the StageBoxVm base and reports "SB
 * i16" as its short classification, while its attributes set the scope prefix, per-remote-device
 * regularity and classification text.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    [ScopeNamePrefix("NetIoStageBoxSixteenIn.")]
    [DeviceClassification("16 In Dante Stage Box",false)]
    public sealed class SixteenInStageBoxViewModel : StageBoxVm
    {
        public SixteenInStageBoxViewModel() : base(16)
        {
        }

        protected override string UserFriendlyClassification { get { return "SB i16"; } }
    }
}
