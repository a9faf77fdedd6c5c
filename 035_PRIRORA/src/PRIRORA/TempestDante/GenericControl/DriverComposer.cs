using System.Xml.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using TempestDante;

namespace PRIRORA.TempestDante.GenericControl
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            RegisterRefreshDanteDevicesFunction();
        }

        private static void RegisterRefreshDanteDevicesFunction()
        {
            // Registers a control with the short label "Rfsh" and long label "Refresh Dante", its
            // indicator light set On; pressing it calls RefreshDanteDevices.
            new EventTriggerSwitchAssignerFunction("RefreshDanteDevices", AssignerRegularity.PerAssigner, 0, 0,
                new[] { "Rfsh", "Refresh Dante" }, RefreshDanteDevices, null, null, LedStatus.On, LedColourType.NotSet);
        }

        private static void RefreshDanteDevices()
        {
            // Pressing the control starts a fresh browse for Dante devices and channels.
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
