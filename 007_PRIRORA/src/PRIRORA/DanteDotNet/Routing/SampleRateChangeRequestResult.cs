/*
 * Outcomes of a request to change a device's sample rate, each with a Description attribute giving
 * readable text. Ok is the default zero value and the only success; the other values say why the
 * rate did not change.
 */
using System.ComponentModel;

namespace PRIRORA.DanteDotNet.Routing
{
    public enum SampleRateChangeRequestResult
    {
        [Description("Sample rate change request accepted")]
        Ok,

        [Description("Requested rate is the same as the one already in use")]
        NoChange,

        [Description("Not accepting requests because initial sample rate status has not been established")]
        StateUnestablished,

        [Description("Rate is fixed and can not be changed remotely")]
        RateIsFixed,

        [Description("Rate is not supported by the device")]
        RateUnsupported,

        [Description("Failed to communicate with the device")]
        CommsFailed
    }
}
