/*
 * Defines the sixteen-input compensated stage box view model, which passes 16 to the compensated
 * base constructor. A nested handler builds a fresh instance for devices that carry the same
 * classification string.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("NetIoStageBoxCompSixteenIn.")]
    [DeviceClassification("16 In Dante Stage Box (Compensated)")]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    public sealed class CompensatedSixteenInStageBoxViewModel
        : CompensatedStageBoxVm
        {
            public CompensatedSixteenInStageBoxViewModel()
                : base(16)
            {
            }

            /// <summary>
            /// Short label, distinct from the longer classification string in the attributes.
            /// </summary>
            protected override string UserFriendlyClassification => "SB i16 (Comp)";

            /// <summary>
            /// Carries the same classification string as the outer class. Each
            /// BuildDanteDeviceViewModel call returns a new view model.
            /// </summary>
            [DeviceClassification("16 In Dante Stage Box (Compensated)")]
            public class ClassificationHandler
                : DanteDeviceClassificationsHandler
                {
                    protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
                        => new CompensatedSixteenInStageBoxViewModel();
                }
        }
}
