/*
 * Console command that asks the domain handler to disconnect from the domain manager, then prints
 * the request and whether it succeeded once the asynchronous callback runs.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DisconnectCommand : Command
    {
        public DisconnectCommand()
        {
        }

        /// <summary>
        /// Each read builds a new Cmd; DomainsCommands reads it once, when it registers the
        /// command.
        /// </summary>
        public override Cmd Cmd => new Cmd("Disconnect", "Terminate a connection to the domain manager", new CmdDelegate(this.Execute));

        private void Execute()
        {
            DanteAPI.DomainHandler.RequestDisconnect(new DomainHandlerRequest
            {
                Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
            });
        }
    }
}
