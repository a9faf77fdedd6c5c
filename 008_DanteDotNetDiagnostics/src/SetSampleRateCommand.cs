/*
 * Asks an existing device to switch to a given sample rate. The command looks up the device and
 * reads the rate as an unsigned 32-bit number. It traces the attempt, then prints the handler's
 * result as Success or Error with the result's description.
 */
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SetSampleRateCommand : Command
    {
        public SetSampleRateCommand() {}

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("SetDeviceSampleRateCommand", SourceLevels.Information);

        private static readonly Argument deviceNameArg =
            new MandatoryArgument("device name", "Exact name of the device whose sample rate is to be changed.");

        private static readonly Argument rateArg =
            new MandatoryArgument("rate", "Sample rate, in Hz, that the device is to switch to.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("SETSAMPLERATE", "Sets the sample rate on a specified device.", SetSampleRate,
                    deviceNameArg, rateArg);
            }
        }

        private void SetSampleRate(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            uint rate;
            // If the rate can't be read as a uint, the command stops without sending anything.
            if (!args.GetUInt32ValueForArgument(rateArg.Name, out rate))
            {
                return;
            }

            trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the sample rate of {0} to {1} via the command line.",
                device,
                rate);

            // The request is sent only after both the device lookup and the rate read succeed and
            // the attempt has been traced.
            var result = device.SampleRateHandler.RequestSetSampleRate(rate);

            // IsError picks the prefix, so a failed request prints "Error: " followed by the
            // result's description.
            System.Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
