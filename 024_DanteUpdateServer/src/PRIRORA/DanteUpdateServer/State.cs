/*
 * Lists the stages of a device update, each with a Description attribute that gives a readable
 * label; Finished means the device still needs a power cycle.
 */
using System.ComponentModel;

namespace PRIRORA.DanteUpdateServer
{
    public enum State
    {
        [Description("No update is taking place")]
        Idle,
        [Description("Establishing comms with the device")]
        EstablishingCommunications,
        [Description("Sending program data")]
        SendingData,
        [Description("Waiting for the device to save program data")]
        CommittingData,
        [Description("Update complete (device power cycle required)")]
        Finished,
        [Description("An error has been encountered")]
        Error
    }
}
