/*
 * Implements the REDISCover command, which asks the DanteAPI browser to rediscover devices and
 * reports the outcome on the console. Rediscover only submits a RediscoverRequest. PrintResult is
 * attached as that request's callback and reads WasSuccessful from the same request object.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet;
using DanteFacade.Browsing;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class BrowsingRediscoverCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "REDISCover",  
                    "Prompts discovery of devices that may have been missed.",
                    Rediscover);
            }
        }
        //
        // Prompt a rediscovery of devices.
        // 
        private void Rediscover()
        {
            var browser = DanteAPI.Browser;

            // The outcome is printed from the callback, not here, so this method itself writes
            // nothing.
            browser.RequestRediscover(new RediscoverRequest { Callback = PrintResult });
        }
        //
        // Print result.
        // 
        private static void PrintResult(
            RediscoverRequest request)
        {
            if (request.WasSuccessful)
            {
                Console.WriteLine("Rediscovery succeeded.");
            }
            else
            {
                Console.WriteLine("Rediscovery failed.");
            }
        }
    }
}
