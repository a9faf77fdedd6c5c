/*
 * Defines a top-level Parameter command that finds a parameter by its runtime UID and prints it
 * through ParametersPrinter, as a summary or, with the -v switch, in verbose form. NetManager is
 * supplied by property import rather than through the constructor.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    [Export(typeof(Command))]
    internal sealed class PartitionDictionaryActivityService : Command
    {
        private const string UidArgument = "uid";
        private const string VerboseArgument = "verbose";
        private NetManager netManager;
        
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("Parameter",
                    "Displays information about parameters.",
                    ShowParameter,
                    new MandatoryArgument(UidArgument, "Parameter UID to find."),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information instead of a summary."));
            }
        }

        /// <summary>
        /// Filled by property injection after construction, so it stays null until composition
        /// completes; it is read only when the command runs.
        /// </summary>
        [Import]
        private NetManager NetManager
        {
            get { return netManager; }
            set { netManager = value; }
        }

        private void ShowParameter(UserArgumentValues args)
        {
            uint uid;
            // An argument that is not a valid uint ends the command without any output from this
            // method.
            if (!args.GetUInt32ValueForArgument(UidArgument, out uid))
                return;

            Parameter parameter = Parameter.LookupByRuntimeUId(uid);
            if (parameter == null)
            {
                Console.WriteLine("No parameter associated with UID {0}.", uid);
                return;
            }

            bool verbose = args.ArgumentIsPresent(VerboseArgument);

            // The printer is disposed right after printing the single-element array.
            using (var printer = new ParametersPrinter(NetManager))
                printer.Print(new[] { parameter }, verbose);
        }
    }
}
