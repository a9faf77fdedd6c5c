/*
 * Implements the Summary command by delegating to a SummaryPrinter that is created once in the
 * constructor. Every run of the command therefore reuses that same printer instance.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;

namespace DanteDotNet.Diagnostics
{
    sealed internal class BrowsingSummaryCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        /// <summary>
        /// Created once per command object; PrintSummary only calls into it.
        /// </summary>
        private readonly SummaryPrinter tabulators;

        internal BrowsingSummaryCommand()
        {
            tabulators = new SummaryPrinter();
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "Summary",  
                    "Information about browsing activity.",
                    PrintSummary);
            }
        }
        private void PrintSummary()
        {
            tabulators.PrintSummaryToConsole();
        }
    }
}
