/*
 * Provides a console command that looks up one parameter by its runtime UID and prints it, either
 * as a summary or in verbose form. The command definition declares a mandatory UID argument and a
 * switch, and the handler reads both back through the same symbol constants, so those constants
 * must match between definition and lookup. The stored manager is handed to a fresh printer on
 * each print.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Prints parameter information.
    /// </summary>
    internal sealed class EmulatorTypeSymbolSite
    {
        /// <summary>
        /// The specific parameter UID to print.
        /// </summary>
        private const string UidSymbol = "uid";
        /// <summary>
        /// The verbose switch argument symbol.
        /// </summary>
        private const string VerboseSymbol = "verbose";

        /// <summary>
        /// The referenced <see cref="NetManager"/> instance.
        /// </summary>
        private readonly NetManager netManager;
        internal EmulatorTypeSymbolSite(NetManager manager)
        {
            netManager = manager;
        }
        public CmdBase RebuildPath
        {
            get
            {
                return new Cmd(
                    "Parameter",
                    "Displays information about parameters.",
                    PrintParameter,
                    new MandatoryArgument(UidSymbol, "Parameter UID to find."),
                    new SwitchArgument('v', VerboseSymbol, "Print verbose information instead of a summary.")
                );
            }
        }
        private void PrintParameter(UserArgumentValues arguments)
        {
            // If the UID argument cannot be read as an unsigned 32-bit value, the handler returns
            // without printing anything.
            if (!arguments.GetUInt32ValueForArgument(UidSymbol, out uint uid))
                return;

            Parameter parameter = Parameter.LookupByRuntimeUId(uid);
            if (parameter == null)
            {
                Console.WriteLine($"No parameter associated with UID {uid}.");
                return;
            }

            bool verbose = arguments.ArgumentIsPresent(VerboseSymbol);
            // The printer is disposed right after a single call, and the one parameter is wrapped
            // in a one-element array because Print takes a collection.
            using (ParametersPrinter printer = new ParametersPrinter(netManager))
            {
                printer.Print(new Parameter[] { parameter }, verbose);
            }
        }
    }
}
