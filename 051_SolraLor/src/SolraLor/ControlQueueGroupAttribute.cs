/*
 * Defines a console command that finds a parameter by its runtime UID and prints it through
 * ParametersPrinter, either as a summary or, with the verbose switch, in full.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal sealed class ControlQueueGroupAttribute
    {
        private const string paramUidOption = "uid";
        private const string verboseOption = "verbose";

        private readonly NetManager _netManager;

        internal ControlQueueGroupAttribute(NetManager netManager) { _netManager = netManager; }

        public CmdBase PublishGroup { get {
            return new Cmd(
                name: "Parameter",
                info: "Displays information about parameters.",
                cmdArgsDelegate: PrintParameter,
                arguments: new Argument[] {
                    new MandatoryArgument(paramUidOption, "Parameter UID to find."),
                    new SwitchArgument('v', verboseOption, "Print verbose information instead of a summary.")
                }); } }
        private void PrintParameter(UserArgumentValues userArgs) {
            uint uid;
            // A UID that is absent or cannot be read as a 32-bit unsigned integer ends the command
            // here, with no message from this method.
            if (!userArgs.GetUInt32ValueForArgument(paramUidOption, out uid)) return;
            var parameter = Parameter.LookupByRuntimeUId(uid);
            if (parameter == null) { Console.WriteLine(string.Format("No parameter associated with UID {0}.", uid)); return; }
            bool verbose = userArgs.ArgumentIsPresent(verboseOption);
            // The printer is built with the net manager given to the constructor and is disposed
            // as soon as the single-item array has been printed.
            using (var printer = new ParametersPrinter(_netManager)) {
                printer.Print(new[]{parameter}, verbose);
            }
        }
    }
}
