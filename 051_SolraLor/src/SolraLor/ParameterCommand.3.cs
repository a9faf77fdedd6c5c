/*
 * Implements the Parameter console command, which finds one parameter by its runtime UID and
 * prints it in summary or verbose form through a ParametersPrinter built on the imported
 * NetManager.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;
using System;
using System.ComponentModel.Composition;

namespace SolraLor
{
    /// <summary>
    /// Command that displays the details of a specified parameter.
    /// </summary>
    [Export(typeof(Command))]
    sealed class ParameterCommand : Command
    {
        /// <summary>Name of mandatory argument for parameter pattern.</summary>
        const string UidArgument = "uid";

        /// <summary>Name of optional switch that'll request verbose output.</summary>
        const string VerboseSwitch = "verbose";

        /// <summary>
        /// MEF fills this field through the imported NetManager property after construction, so
        /// Execute relies on composition having completed.
        /// </summary>
        NetManager netManager;

        /// <inheritdoc cref="IHasDiagnosticsCommand.Cmd"/>
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("Parameter",
                                "Displays information about parameters.",
                                Execute,
                                new MandatoryArgument(UidArgument, "Parameter UID to find."),
                                new SwitchArgument('v', VerboseSwitch, "Print verbose information instead of a summary.")
                                );
            }
        }

        [Import]
        NetManager NetManager
        {
            get { return netManager; }
            set { netManager = value; }
        }

        /// <summary>
        /// Execution delegate for the command.
        /// </summary>
        void Execute(UserArgumentValues arguments)
        {
            uint uid;
            // If the UID value is missing or is not a uint32, the call reports false and the
            // command ends without output of its own.
            if (!arguments.GetUInt32ValueForArgument(UidArgument, out uid))
            {
                return;
            }

            var target = Parameter.LookupByRuntimeUId(uid);
            if (target == null)
            {
                Console.WriteLine("No parameter associated with UID {0}.", uid);
                return;
            }

            bool verbose = arguments.ArgumentIsPresent(VerboseSwitch);
            using (var printer = new ParametersPrinter(NetManager))
            {
                // The single parameter is wrapped in a one-element array because the printer takes
                // a collection. The using block disposes the printer after this one print.
                printer.Print(new[] { target }, verbose);
            }
        }
    }
}
