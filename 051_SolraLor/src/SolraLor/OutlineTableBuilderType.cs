/*
 * Provides a "Parameter" diagnostic command that finds a parameter by its runtime UID and prints
 * it through ParametersPrinter, either as a summary or in verbose form. NetManager is injected
 * through a property import, which MEF fills after the public parameterless constructor has run.
 */
using System;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Diagnostic command that fetches details about parameters
    /// </summary>
    [Export(typeof(PRIRORA.SolraLor.Diagnostics.Command))]
    internal sealed class OutlineTableBuilderType : PRIRORA.SolraLor.Diagnostics.Command
    {
        const string ArgUid = "uid";
        const string ArgVerbose = "verbose";

        #region Constructors

        public OutlineTableBuilderType() { }

        #endregion

        [Import]
        private NetManager NetManager { get; set; }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "Parameter",
                    "Displays information about parameters.",
                    Snapshot,
                    new MandatoryArgument(
                        ArgUid,
                        "Parameter UID to find."),
                    new SwitchArgument(
                        'v',
                        ArgVerbose,
                        "Print verbose information instead of a summary."));
            }
        }

        #region Private methods

        private void Snapshot(UserArgumentValues userArgs)
        {
            uint param;
            // The handler returns without a message when the UID cannot be read as a UInt32, for
            // example "abc" or "-1".
            if (!userArgs.GetUInt32ValueForArgument(ArgUid, out param)) { return; }

            // A null result means no parameter is registered under that UID.
            var p = Parameter.LookupByRuntimeUId(param);
            if (p == null) { Console.WriteLine("No parameter associated with UID {0}.", param); return; }

            // The verbose switch takes no value, so its presence alone selects verbose output.
            var verboseMode = userArgs.ArgumentIsPresent(ArgVerbose);
            // The printer is disposed when the using block ends. The single parameter is wrapped
            // in a one-element array because Print takes a collection.
            using (var printer = new ParametersPrinter(NetManager))
            {
                printer.Print(new Parameter[] { p }, verboseMode);
            }
        }

        #endregion
    }
}
