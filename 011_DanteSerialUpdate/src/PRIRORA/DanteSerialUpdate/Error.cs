/*
 * Lists the results a Dante serial update can report, each with Description text for display. They
 * run from None for success through file access, communication, timeout and target-side failures.
 * None is first, so it is the default value zero.
 */
using System.ComponentModel;

namespace PRIRORA.DanteSerialUpdate
{
    public enum Error
    {
        [Description("No error")]
        None,
            
        [Description("Access to file has been denied")]
        FileAccessDenied,

        [Description("Failed to find file on disk")]
        FailedToFindFileOnDisk,

        [Description("Failed to read file from disk")]
        FailedToReadFileFromDisk,

        [Description("Failed to establish communications")]
        FailedToEstablishComms,

        [Description("Failed to send a request")]
        RequestRejectedByLocalClient,

        [Description("Lost communications with the target")]
        LostCommsWithTarget,

        [Description("The target aborted the update process")]
        AbortedByTarget,

        [Description("Timed-out during transmission of program data")]
        TimedOutSending,

        [Description("Timed-out committing program data")]
        TimedOutCommitting,

        [Description("The target reported a programming failure")]
        TargetProgrammingFailure,
    }
}
