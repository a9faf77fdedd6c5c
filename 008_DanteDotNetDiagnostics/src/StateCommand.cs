/*
 * Console command that prints the domain handler's current state at once, with no request or
 * callback involved.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class StateCommand : Command
    {
        public StateCommand()
        {
        }

        public override Cmd Cmd => new Cmd("State", "Show state of domain handler", new CmdDelegate(this.Execute));

        private void Execute() => Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
    }
}
