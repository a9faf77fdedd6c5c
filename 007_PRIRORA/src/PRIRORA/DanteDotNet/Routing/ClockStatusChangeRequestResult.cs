/*
 * Outcomes of a request to change a device's clocking status. Each value carries a Description
 * attribute with readable text, and Ok is the default zero value.
 */
using System.ComponentModel;

namespace PRIRORA.DanteDotNet.Routing
{
    public enum ClockStatusChangeRequestResult
    {
        [Description("Clocking status change request accepted")]
        Ok,

        [Description("Requested clocking status is the same as the one already in use")]
        NoChange,

        [Description("Not accepting requests because initial clocking status has not been established")]
        StateUnestablished,

        [Description("Failed to communicate with the device")]
        CommsFailed
    }
}
