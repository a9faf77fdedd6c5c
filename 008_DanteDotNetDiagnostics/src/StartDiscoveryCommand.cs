/*
 * Console command that asks the domain handler to start automatic discovery of the DDM and prints
 * whether the request succeeded when its callback runs.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class StartDiscoveryCommand : Command
    {
        public StartDiscoveryCommand()
        {
        }

        public override Cmd Cmd => new Cmd("STArtDiscovery", "Start automatic discovery of DDM", new CmdDelegate(this.Execute));

        private void Execute()
        {
            // The plain DomainHandlerRequest is used because no parameters are needed.
            DanteAPI.DomainHandler.RequestStartDiscovery(new DomainHandlerRequest()
            {
                Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
            });
        }
    }
}
