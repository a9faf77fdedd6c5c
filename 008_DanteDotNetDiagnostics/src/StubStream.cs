/*
 * Registers "GetCurrentDomainInfo", which sends a request for the current domain's details and
 * prints them when the response arrives.
 */
using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

using DanteFacade.Domains;

using System;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class StubStream : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                        "GetCurrentDomainInfo"
                    , "Gets info about the current domain"
                    , RunCommand
                    );
            }
        }

        private void RunCommand()
        {
            DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(
                                        new GetCurrentDomainInfoRequest()
                                            {
                                                    Callback = OnGetCurrentDomainInfoResponse
                                            }
                                        );
        }

        /// <summary>
        /// When the response carries CurrentDomainInfo, it is passed to
        /// OutputDanteDomainInfoToConsole. When it is null, a notice and the handler's current
        /// state are printed instead, so the user still sees which state the handler is in.
        /// </summary>
        private void OnGetCurrentDomainInfoResponse(GetCurrentDomainInfoRequest request)
        {
            if (request.CurrentDomainInfo != null)
            {
                OutputDanteDomainInfoToConsole(request.CurrentDomainInfo);
            }
            else
            {
                Console.WriteLine("No domain info returned");
                Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
            }
        }
    }
}
