/*
 * Exposes one power-supply unit's status LED as a child control bound to PsuParameterId.Status,
 * indexed by Number.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using TempestDante.IODevice.ViewModels;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    [ScopeNamePrefix("PSU.")]
    public sealed class PsuViewModel : ContainerViewModel
    {
        public PsuViewModel()
        {
            // Status is assigned inside the call, so the property and the registered child are one
            // instance.
            AddChildren(Status = new LedAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty()]
        public int Number { get; set; }

		[PsuControl("Status", PsuParameterId.Status)]
        public LedAssignerControlViewModel Status { get; private set; }

    }
}
