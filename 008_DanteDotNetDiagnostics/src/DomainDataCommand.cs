/*
 * Console command that requests the domain list from the domain handler. The reply arrives in a
 * callback, which prints the count and then each domain's details through the base class helper.
 * If no list comes back, it prints the handler's state instead.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;
using System.Collections.Generic;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DomainDataCommand : Command
    {
        public DomainDataCommand()
        {
        }

        public override Cmd Cmd => new Cmd("DomainData", "Show domain data in domain handler", new CmdDelegate(this.Execute));

        private void Execute() => DanteAPI.DomainHandler.RequestGetDomainData(new GetDomainDataRequest()
        {
            Callback = this.OnDomainDataReceived
        });

        private void OnDomainDataReceived(GetDomainDataRequest request)
        {
            List<DanteDomainInfo> domainData = request.DomainData;
            // A null list means no reply, which differs from an empty list: an empty list prints
            // "Domains: 0" and nothing more.
            if (domainData != null)
            {
                Console.WriteLine("Domains: {0}", domainData.Count);
                foreach (DanteDomainInfo danteDomainInfo in domainData)
                {
                    // A blank line separates the blocks of consecutive domains.
                    Console.WriteLine();
                    this.OutputDanteDomainInfoToConsole(danteDomainInfo);
                }
            }
            else
            {
                Console.WriteLine("No domain data returned");
                Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
            }
        }
    }
}
