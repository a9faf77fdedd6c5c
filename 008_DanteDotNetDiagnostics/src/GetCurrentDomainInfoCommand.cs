/*
 * Console command that requests information about the current domain. In the callback it prints
 * that information with the shared Command helper. If none came back, it says so and shows the
 * domain handler's state.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class GetCurrentDomainInfoCommand : Command
    {
        public GetCurrentDomainInfoCommand()
        {
        }

        public override Cmd Cmd => new Cmd("GetCurrentDomainInfo", "Gets info about the current domain", new CmdDelegate(this.Execute));

        private void Execute() => DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(new GetCurrentDomainInfoRequest()
        {
            Callback = this.OnCurrentDomainInfoReceived
        });

        private void OnCurrentDomainInfoReceived(GetCurrentDomainInfoRequest request)
        {
            if (request.CurrentDomainInfo != null)
                this.OutputDanteDomainInfoToConsole(request.CurrentDomainInfo);
            else
            {
                Console.WriteLine("No domain info returned");
                // State is read when the callback runs, so it gives context for the missing info
                // at the time of the reply.
                Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
            }
        }
    }
}
