/*
 * Defines the Parameter console command. It takes a parameter UID, finds the parameter registered
 * under it and prints it through a parameters printer bound to the net manager. Output is a
 * summary by default, or verbose when the v switch is given.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal sealed class NodeInvokerActivityQueue
    {
        private const string UidArgument = "uid";
        private const string VerboseArgument = "verbose";
        private readonly NetManager netManager;

        internal NodeInvokerActivityQueue(NetManager netManager)
        {
            this.netManager = netManager;
        }

        public CmdBase FreeCondition
        {
            get
            {
                return new Cmd("Parameter", "Displays information about parameters.", PrintParameter,
                    new MandatoryArgument(UidArgument, "Parameter UID to find."),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information instead of a summary."));
            }
        }

        private void PrintParameter(UserArgumentValues arguments)
        {
            // If the uid argument does not yield an unsigned 32-bit value, the handler returns
            // without printing anything of its own.
            if (!arguments.GetUInt32ValueForArgument(UidArgument, out uint runtimeUID))
            {
                return;
            }
            
            Parameter parameter = Parameter.LookupByRuntimeUId(runtimeUID);
            if (parameter == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", runtimeUID));
                return;
            }

            bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
            // The printer is disposed when the block ends. It is given a one-element array because
            // Print takes a sequence of parameters.
            using (ParametersPrinter printer = new ParametersPrinter(netManager))
            {
                printer.Print(new[] { parameter }, verbose);
            }
        }
    }
}
