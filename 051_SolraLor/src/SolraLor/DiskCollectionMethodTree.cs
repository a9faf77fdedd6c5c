/*
 * Defines the Parameter console command, which finds one parameter by its runtime UID and prints
 * it through a ParametersPrinter built on the net manager passed to the constructor. It prints a
 * summary by default, or verbose output when the -v switch is given.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Dumps information about the parameters known to the framework.
    /// </summary>
    internal sealed class DiskCollectionMethodTree
    {
        private const string UidArgument = "uid";
        private const string VerboseArgument = "verbose";
        private readonly NetManager netManager;

        /// <summary>
        /// Constructs a new instance of <see cref="DiskCollectionMethodTree"/>.
        /// </summary>
        /// <param name="netManager">The NetManager to use in this command.</param>
        internal DiskCollectionMethodTree(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Gets the command for this <see cref="DiskCollectionMethodTree"/>.
        /// </summary>
        public CmdBase CheckDatabase
        {
            get
            {
                // A new Cmd is built on each read; the UID is mandatory and -v is a switch.
                return new Cmd(
                    "Parameter",
                    "Displays information about parameters.",
                    PrintParameter,
                    new MandatoryArgument(UidArgument, "Parameter UID to find."),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information instead of a summary.")
                    );
            }
        }

        private void PrintParameter(UserArgumentValues args)
        {
            uint uid;

            // When the UID is absent or cannot be read as a uint, the method returns without
            // printing anything.
            if (!args.GetUInt32ValueForArgument(UidArgument, out uid))
            {
                return;
            }

            Parameter parameter = Parameter.LookupByRuntimeUId(uid);

            // A null lookup result means no parameter has that UID, so the command reports the UID
            // and stops.
            if (parameter == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", uid));
                return;
            }

            bool verbose = args.ArgumentIsPresent(VerboseArgument);

            // The printer takes the parameter as a one-element array and is disposed by the using
            // block once printing ends.
            using (ParametersPrinter writer = new ParametersPrinter(netManager))
            {
                writer.Print(new Parameter[] { parameter }, verbose);
            }
        }
    }
}
