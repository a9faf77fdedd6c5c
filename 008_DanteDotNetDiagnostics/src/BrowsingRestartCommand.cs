/*
 * Implements the RESTart command, which asks the DanteAPI browser to restart browsing and reports
 * the outcome on the console. Restart only submits a RestartRequest. PrintResult is attached as
 * its callback and reads WasSuccessful from that same request.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet;
using DanteFacade.Browsing;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class BrowsingRestartCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "RESTart",  
                    "Restart browsing using last used settings.",
                    Restart);
            }
        }
        //
        // Restart browsing.
        // 
        private void Restart()
        {
            var browser = DanteAPI.Browser;

            // Success or failure is printed by the callback, not by this method.
            browser.RequestRestart(new RestartRequest { Callback = PrintResult });
        }
        //
        // Print result.
        // 
        private static void PrintResult(
            RestartRequest request)
        {
            if (request.WasSuccessful)
            {
                Console.WriteLine("Restart succeeded.");
            }
            else
            {
                Console.WriteLine("Restart failed.");
            }
        }
    }
}
