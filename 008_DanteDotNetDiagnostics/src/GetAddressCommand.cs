/*
 * Console command that asks the domain handler for the address of the connected domain manager and
 * prints the host and port when the callback fires.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class GetAddressCommand : Command
    {
        public GetAddressCommand()
        {
        }

        public override Cmd Cmd => new Cmd("GetAddress", "Show the address of the connected Domain Manager", new CmdDelegate(this.Execute));

        private void Execute()
        {
            // D4 pads the port to at least four digits, so port 80 prints as "host:0080".
            DanteAPI.DomainHandler.RequestGetAddress(new GetAddressRequest()
            {
                Callback = request => Console.WriteLine("Address is {0}:{1:D4}", request.HostnameOrIpAddress, request.Port)
            });
        }
    }
}
