/*
 * Looks up one parameter by the runtime UID given as a mandatory argument. It prints the parameter
 * through ParametersPrinter, either as a summary or, with the "v" switch, in verbose form.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal sealed class ParameterCommand
    {
        #region Members

        private const string uidArgument = "uid";
        private const string verboseSwitch = "verbose";
        private readonly NetManager netManager;

        #endregion

        #region Constructor

        internal ParameterCommand(NetManager netManager)
        {
            this.netManager = netManager;
        }

        #endregion

        #region Public

        public CmdBase Command =>
            new Cmd("Parameter", "Displays information about parameters.", PrintParameter,
                new MandatoryArgument(uidArgument, "Parameter UID to find."),
                new SwitchArgument('v', verboseSwitch, "Print verbose information instead of a summary."));

        #endregion

        #region Methods

        private void PrintParameter(UserArgumentValues args)
        {
            // If the argument cannot be read as a UInt32, the command returns without printing
            // anything of its own.
            if (!args.GetUInt32ValueForArgument(uidArgument, out var uid))
            {
                return;
            }

            var parameter = Parameter.LookupByRuntimeUId(uid);
            // A UID with no matching parameter gets a message instead of a call to the printer.
            if (parameter == null)
            {
                System.Console.WriteLine($"No parameter associated with UID {uid}.");
                return;
            }

            var verbose = args.ArgumentIsPresent(verboseSwitch);
            // The printer is disposed as soon as the single-element array has been printed.
            using (var printer = new ParametersPrinter(netManager))
            {
                printer.Print(new[] { parameter }, verbose);
            }
        }

        #endregion
    }
}
