/*
 * Defines the eight-channel compensated stage box by passing 8 to the shared compensated base. A
 * nested classification handler returns a new instance when a device matches the same
 * classification text. Its attributes give the "NetIoStageBoxCompEightInOut." scope prefix and a
 * per-remote-IO-device regularity, and UserFriendlyClassification supplies the short display name.
 */
using
                    PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("NetIoStageBoxCompEightInOut.")]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    [DeviceClassification("8 I/O Dante Stage Box (Compensated)", false)]
    public sealed class CompensatedEightInOutStageBoxViewModel : CompensatedStageBoxVm
    {
        public CompensatedEightInOutStageBoxViewModel()
            : base(8)
        {
        }

        [DeviceClassification("8 I/O Dante Stage Box (Compensated)", false)]
        public class ClassificationHandler : DanteDeviceClassificationsHandler
        {
            protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
            {
                return new CompensatedEightInOutStageBoxViewModel();
            }
        }

        protected override string UserFriendlyClassification => "SB 8.8 (Comp)";
    }
}
