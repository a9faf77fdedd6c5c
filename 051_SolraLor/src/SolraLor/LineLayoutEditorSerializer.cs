/*
 * Builds a console command that takes a parameter UID and an optional verbose switch, looks up the
 * matching parameter and prints it with a ParametersPrinter bound to the NetManager given at
 * construction. A new command object is built each time UncheckStream is read, and PrintParameter
 * is its action.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
    internal sealed class LineLayoutEditorSerializer
    {
        private const string UidArgument = "uid";

        private const string VerboseArgument = "verbose";

        private readonly NetManager netManager;

        internal LineLayoutEditorSerializer(NetManager netManager)
        {
            this.netManager = netManager;
        }

        public CmdBase UncheckStream
        {
            get
            {
                return new Cmd(
                    "Parameter",
                    "Displays information about parameters.",
                    PrintParameter,
                    new MandatoryArgument(UidArgument, "Parameter UID to find."),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information instead of a summary.")
                    );
            }
        }

        private void PrintParameter(UserArgumentValues arguments)
        {
            uint parameterUid;
            // If the uid argument cannot be read as an unsigned 32-bit value, the command ends
            // here and prints no message of its own.
            if (!arguments.GetUInt32ValueForArgument(LineLayoutEditorSerializer.UidArgument, out parameterUid))
            {
                return;
            }

            var parameter = Parameter.LookupByRuntimeUId(parameterUid);
            // An unknown UID prints a message naming it and stops, so the printer is only created
            // when a parameter was found.
            if (parameter == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", parameterUid));
                return;
            }

            var verbose = arguments.ArgumentIsPresent(LineLayoutEditorSerializer.VerboseArgument);
            // The using block disposes the printer right after it prints the single-element array;
            // verbose chooses between detail and summary.
            using (var printer = new ParametersPrinter(this.netManager))
            {
                printer.Print(new[] { parameter }, verbose);
            }
        }
    }
}
