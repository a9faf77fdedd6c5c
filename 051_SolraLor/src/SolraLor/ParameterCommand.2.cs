/*
 * Registers a console command that finds a parameter by its runtime UID and prints it through
 * ParametersPrinter, either as a summary or, with the -v switch, in verbose form.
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
    internal sealed class ParameterCommand : Command
    {
        /// <summary>
        /// MEF sets this by property injection after construction, so it is only usable once
        /// composition has finished; ShowParameter passes it to the printer.
        /// </summary>
        [Import] private NetManager NetManager { get; set; }
        
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("Parameter", "Displays information about parameters.", ShowParameter,
                               new MandatoryArgument(ArgUid,   "Parameter UID to find."),
                               new SwitchArgument   ('v', ArgVerbose, "Print verbose information instead of a summary."));
            }
        }

        private void ShowParameter(UserArgumentValues args)
        {
            uint uid;
            // A value that cannot be read as a UInt32 ends the command without further output
            // here.
            if (!args.GetUInt32ValueForArgument(ArgUid, out uid)) { return; }
            Parameter parameter;
            if ((parameter = Parameter.LookupByRuntimeUId(uid)) == null)
            {
                Console.WriteLine("No parameter associated with UID {0}.", uid); return;
            }

            var verbose = args.ArgumentIsPresent(ArgVerbose);
            // The printer is disposed when printing ends. The single parameter is wrapped in a
            // one-element array because Print takes a collection.
            using (var printer = new ParametersPrinter(NetManager))
            {
                printer.Print(new[] { parameter }, verbose);
            }
        }

        private const string ArgUid = "uid";
        private const string ArgVerbose = "verbose";
    }
}
