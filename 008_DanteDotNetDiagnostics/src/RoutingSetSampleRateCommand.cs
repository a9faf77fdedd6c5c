/*
 * Implements SETSAMPLERATE, which finds an open device, reads the rate argument as an unsigned
 * integer in Hz, traces the attempt, and asks the device's sample rate handler to switch. The
 * handler's result is printed as Error or Success, followed by its description.
 */
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static System.Console;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the SETSAMPLERATE command.
    /// </summary>
    internal sealed class RoutingSetSampleRateCommand : Command
    {
        /// <summary>
        /// Records each attempted sample-rate change at Information level, with the device and the
        /// requested rate.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SetDeviceSampleRateCommand", SourceLevels.Information);

        /// <summary>
        /// This is the first argument in the Cmd definition, while the device is fetched through
        /// the inherited GetExistingDeviceFromArg.
        /// </summary>
        private static readonly Argument deviceNameArg = new MandatoryArgument(
            "device name",
            "Exact name of the device whose sample rate is to be changed.");

        private static readonly Argument rateArg = new MandatoryArgument(
            "rate",
            "Sample rate, in Hz, that the device is to switch to.");

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "SETSAMPLERATE",
                                       "Sets the sample rate on a specified device.",
                                       Execute,
                                       deviceNameArg,
                                       rateArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? device = GetExistingDeviceFromArg(args);
            if (device is null)
            {
                return;
            }

            // The rate is read as a uint after the device lookup, so a value such as "48000" goes
            // on. If reading fails, the command stops before tracing or sending.
            if (!args.GetUInt32ValueForArgument(
                    rateArg.Name,
                    out uint value))
            {
                return;
            }

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the sample rate of {0} to {1} via the command line.",
                device,
                value);

            // No range or supported-rate check is made here, so whether a value such as 48000 is
            // accepted is decided by the handler's result.
            SampleRateChangeRequestResult sampleRateChangeRequestResult = device.SampleRateHandler.RequestSetSampleRate(value);

            // The label depends only on IsError, and the result's description follows the colon.
            WriteLine(
                "{0}: {1}",
                sampleRateChangeRequestResult.IsError() ? "Error" : "Success",
                sampleRateChangeRequestResult.ToDescription());
        }
    }
}
