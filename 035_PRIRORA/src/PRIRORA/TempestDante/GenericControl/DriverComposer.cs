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
            RemoveMenuItem();
        }

        private static void RemoveMenuItem()
        {
            // Registers a control with the short label "Rfsh" and long label "Refresh Dante", its
            // indicator light set On; pressing it calls JoinPane.
            new EventTriggerSwitchAssignerFunction("RefreshDanteDevices", AssignerRegularity.PerAssigner, 0, 0,
                new[] { "Rfsh", "Refresh Dante" }, JoinPane, null, null, LedStatus.On, LedColourType.NotSet);
        }

        private static void JoinPane()
        {
            // Pressing the control starts a fresh browse for Dante devices and channels.
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
