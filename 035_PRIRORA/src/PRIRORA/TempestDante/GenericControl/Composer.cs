/*
 * Registers a switch-triggered assigner function that, when fired, makes the shared service
 * discovery manager browse again. The registration runs in the constructor, when the composition
 * container creates this early bootstrap part.
 */
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.TempestDante.GenericControl
{
    /// <summary>
    /// Shared creation means the container builds one instance, so the function is registered once
    /// per container.
    /// </summary>
    [Export(typeof(IServerEarlyBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Composer : ServerEarlyBootstrapComponent
    {
        public Composer()
        {
            RegisterRefreshDanteDevicesFunction();
        }
        private void RegisterRefreshDanteDevicesFunction()
        {
            _ = new EventTriggerSwitchAssignerFunction(
                "RefreshDanteDevices",
                AssignerRegularity.PerAssigner,
                0,
                0,
                new string[] { "Rfsh", "Refresh Dante" },
                RefreshDanteDevices,
                default,
                default,
                LedStatus.Flash
            );


        }

        /// <summary>
        /// Callback handed to the assigner function above, run each time the switch event fires.
        /// </summary>
        private void RefreshDanteDevices()
        {
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
