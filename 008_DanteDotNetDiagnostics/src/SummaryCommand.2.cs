/*
 * Prints a short summary of browsing activity from the shared DiagnosticBrowser: when browsing
 * started, whether the local host is browsed, and the network and node change counts.
 */
namespace DanteDotNet.Diagnostics
{
    using System;
    using System.ComponentModel.Composition;
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics.Browsing;

    // MEF export as a command implementation; not attached to it's own command menu, but BrowsingCommands will add this to a containerized menu.
    [Export(typeof(Command))]
    internal class SummaryCommand : Command
    {
        private readonly DiagnosticBrowser diagnosticBrowser;

        [ImportingConstructor]
        // Import MEF service.
        private SummaryCommand([Import(RequiredCreationPolicy = CreationPolicy.Shared)] DiagnosticBrowser diagnosticBrowser)
        {
            this.diagnosticBrowser = diagnosticBrowser;
        }

        #region Command

        public override Cmd Cmd
        {
            get
            {
                // The command takes no arguments, so its handler has no parameters.
                return new Cmd("Summary", "Print information about browsing activity.", PrintSummary);
            }
        }
        #endregion

        private void PrintSummary()
        {
            // Browser must be read first: on first access it creates and starts the browser, which
            // sets StartTime, so printing StartTime before this would show the default DateTime
            // value.
            PRIRORA.DanteDotNet.Browsing.Browser browser = diagnosticBrowser.Browser;
            Console.WriteLine("Diagnostics for network browsing...");
            Console.WriteLine(" Browsing start time: " + diagnosticBrowser.StartTime);
            Console.WriteLine(" Browsing local host: " + browser.IsBrowsingLocalHost);
            Console.WriteLine(" Network change count: " + browser.NetworkChangeCount);
            Console.WriteLine(" Node change count: " + browser.NodeChangeCount);
        }
    }
}
