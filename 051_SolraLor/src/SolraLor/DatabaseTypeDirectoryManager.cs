/*
 * Provides a "Parameter" console command that looks up a parameter by its runtime UID and prints
 * it as a summary or, with the verbose switch, in full. The net manager given at construction is
 * handed to every printer the command creates.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Diagnostics.Parameters;
    using PRIRORA.SolraLor.Parameters;

    /// <remarks>Intended to be thread-confined.</remarks>
    internal sealed class DatabaseTypeDirectoryManager
    {
        private const string UidArgument = "uid";
        private const string VerboseArgument = "verbose";
        private readonly NetManager netManager;

        internal DatabaseTypeDirectoryManager(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Builds a new command on each get, with a mandatory uid argument and a -v switch.
        /// </summary>
        public CmdBase SortStore
        {
            get
            {
                return new Cmd
                (
                    "Parameter",
                    "Displays information about parameters.",
                    PrintParameter,
                    new MandatoryArgument
                    (
                        DatabaseTypeDirectoryManager.UidArgument,
                        "Parameter UID to find.",
                        Array.Empty<object>()
                    ),
                    new SwitchArgument
                    (
                        'v',
                        DatabaseTypeDirectoryManager.VerboseArgument,
                        "Print verbose information instead of a summary.",
                        Array.Empty<object>()
                    )
                );
            }
        }

        private void PrintParameter(UserArgumentValues arguments)
        {
            uint runtimeUid;
            // If the uid is missing or does not parse as an unsigned 32-bit value, the handler
            // returns without printing anything of its own.
            if (!arguments.GetUInt32ValueForArgument
            (
                DatabaseTypeDirectoryManager.UidArgument,
                out runtimeUid
            ))
            {
                return;
            }

            // A UID with no parameter yields null, and the handler reports the UID instead of
            // printing.
            Parameter parameter = Parameter.LookupByRuntimeUId(runtimeUid);
            if (parameter == null)
            {
                Console.WriteLine(string.Format("No parameter associated with UID {0}.", runtimeUid));
                return;
            }

            bool verbose = arguments.ArgumentIsPresent(DatabaseTypeDirectoryManager.VerboseArgument);
            // One printer per call, disposed at the end of the using block; the single parameter
            // is wrapped in a one-element array.
            using (var printer = new ParametersPrinter(netManager))
            {
                printer.Print(new Parameter[] {parameter}, verbose);
            }
        }
    }
}
