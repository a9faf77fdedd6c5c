/*
 * Provides the Parameter command, which looks up one parameter by its runtime UID and prints it
 * through a ParametersPrinter, either as a summary or in detail when the verbose switch is given.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Diagnostics.Parameters;

namespace SolraLor
{
    internal sealed class OptionsStackDriveConverter
    {
        private const string argName = "uid";
        private const string verboseArg = "verbose";

        private readonly NetManager _hostManager;

        internal OptionsStackDriveConverter(NetManager hostManager)
        {
            _hostManager = hostManager;
        }

        public CmdBase CleanAspect
        {
            get
            {
                return new Cmd("Parameter", "Displays information about parameters.",
                    ShowParameter,
                    new MandatoryArgument(argName, "Parameter UID to find."),
                    new SwitchArgument('v', verboseArg, "Print verbose information instead of a summary."));
            }
        }

        private void ShowParameter(UserArgumentValues arguments)
        {
            uint uid;

            // If the UID cannot be read as an unsigned 32-bit number, the command ends with no
            // message.
            if (!arguments.GetUInt32ValueForArgument(argName, out uid))
            {
                return;
            }

            var param = Parameter.LookupByRuntimeUId(uid);

            if (param == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", uid));
                return;
            }

            var verbose = arguments.ArgumentIsPresent(verboseArg);

            // A new printer is created for each command and disposed after the single-element
            // array is printed.
            using (var printer = new ParametersPrinter(_hostManager))
            {
                printer.Print(new[] { param }, verbose);
            }
        }
    }
}
