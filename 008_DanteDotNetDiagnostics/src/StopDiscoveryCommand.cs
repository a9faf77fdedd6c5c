/*
 * Console command that asks the domain handler to stop automatic discovery of the DDM and prints
 * the request and whether it succeeded once its callback runs.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class StopDiscoveryCommand : Command
    {
        public StopDiscoveryCommand()
        {
        }

        public override Cmd Cmd => new Cmd("STOpDiscovery", "Stop automatic discovery of DDM", new CmdDelegate(this.Execute));

        private void Execute()
        {
            // The plain DomainHandlerRequest carries only the callback.
            DanteAPI.DomainHandler.RequestStopDiscovery(new DomainHandlerRequest()
            {
                Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
            });
        }
    }
}
