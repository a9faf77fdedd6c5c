/*
 * Wraps one LED-switch assigner control as a child view model and, on load, builds it and binds it
 * to the "RefreshDanteDevices" function.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.ViewModels
{
    public class ServiceDiscoveryViewModel : ContainerViewModel
    {
        readonly LedSwitchAssignerControlViewModel previousHandler = new LedSwitchAssignerControlViewModel();

        public ServiceDiscoveryViewModel() => AddChildren(previousHandler);

        public LedSwitchAssignerControlViewModel RefreshDevices => previousHandler;

        public override void Load()
        {
            base.Load();
            // The scope is disposed right after the control is built, before the function
            // assignment runs.
            using (var assignerScope = new AssignerScope() { Regularity = AssignerRegularity.PerAutomatic, Regular = 0, Index = 0 })
                RefreshDevices.BuildAssignerControl(assignerScope, "RefreshDanteDevices");
            // The server location comes from AssignerFunctionsHelper, so it follows the assigner's
            // own location.
            RefreshDevices.AssignControlToFunction(new NetworkFunctionId(new FunctionId("RefreshDanteDevices", AssignerRegularity.PerAssigner, 0, 0), AssignerFunctionsHelper.FunctionsLocation));
        }
    }
}
