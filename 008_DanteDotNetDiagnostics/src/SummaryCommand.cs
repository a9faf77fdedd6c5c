using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command object which provides summary information about browsing activity
	/// </summary>
	internal sealed class SummaryCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
	{
		//=============================================================================
		// PUBLIC METHODS

        private readonly SummaryPrinter summaryPrinter;

		/// <summary>
		/// One printer is created per command object and reused by every Summary invocation.
		/// </summary>
		internal SummaryCommand()
		{
            summaryPrinter = new SummaryPrinter();
		}

		//=============================================================================
		// PUBLIC PROPERTIES

        /// <summary>
		/// Base Cmd for this command.
		/// </summary>
		public override Cmd Cmd
        {
            get { return new Cmd("Summary", "Information about browsing activity.", PrintSummary); }
        }

		//=============================================================================
		// PRIVATE METHODS

        private void PrintSummary()
        {
            // All summary content and formatting comes from the printer; this command only
            // forwards to it.
            this.summaryPrinter.PrintSummaryToConsole();
        }
    }
}
