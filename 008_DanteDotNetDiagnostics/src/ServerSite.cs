/*
 * Registers "State", which prints the domain handler's current state directly, without sending a
 * request or waiting for a callback.
 */
using System;

using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ServerSite : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                        "State"
                    , "Show state of domain handler"
                    , RunCommand
                    );
            }
        }
        private void RunCommand()
        {
            Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
        }
    }
}
