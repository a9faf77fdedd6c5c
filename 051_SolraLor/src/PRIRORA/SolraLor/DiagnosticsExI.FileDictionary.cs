/*
 * Adds a "Parameter" diagnostic command that prints information about one parameter. Print reads
 * the UID as an unsigned 32-bit value and looks the parameter up by its runtime UID. If no
 * parameter matches, it prints a message. Otherwise it hands the parameter to a ParametersPrinter
 * built from the stored NetManager, and the "v" switch picks verbose output over a summary.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Holds context-specific diagnostics which manipulate parameters.
    /// </summary>
    internal sealed class DiagParameter
    {
        private const string parameterUIdArgumentName = "uid";
        private const string verboseFlag = "verbose";

        private readonly NetManager netManager;

        internal DiagParameter(NetManager netManager)
        {
            this.netManager = netManager;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("Parameter", "Displays information about parameters.", Print,
                    new MandatoryArgument(parameterUIdArgumentName, "Parameter UID to find."),
                    new SwitchArgument('v', verboseFlag, "Print verbose information instead of a summary."));
            }
        }

        private void Print(UserArgumentValues args)
        {
            uint uId;
            // If the UID cannot be read as an unsigned 32-bit integer, the command returns without
            // printing anything from this method.
            if (!args.GetUInt32ValueForArgument(DiagParameter.parameterUIdArgumentName, out uId))
                return;

            Parameters.Parameter parameter = Parameters.Parameter.LookupByRuntimeUId(uId);
            if (parameter == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", uId));
                return;
            }

            bool verbose = args.ArgumentIsPresent(verboseFlag);
            // The printer takes an array, so the single parameter is wrapped in a one-element
            // array; the using block disposes the printer once printing ends.
            using (Diagnostics.Parameters.ParametersPrinter sp = new Diagnostics.Parameters.ParametersPrinter(netManager))
                sp.Print(new Parameters.Parameter[] { parameter }, verbose);
        }
    }
}
