/*
 * Console command that asks the domain handler to open a connection to the domain manager, using
 * the user name and password given as mandatory arguments. It prints the request and whether it
 * succeeded when the request completes.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class InitiateConnectionCommand : Command
    {
        public InitiateConnectionCommand()
        {
        }

        public override Cmd Cmd => new Cmd("InitiateConnection", "Initiate a connection to the domain manager", new CmdArgsDelegate(this.Execute), new Argument[2]
        {
      new MandatoryArgument("Username", "User name to connect with"),
      new MandatoryArgument("Password", "Password to connect with")
        });

        private void Execute(UserArgumentValues args)
        {
            string userName;
            // If either argument can't be read, the command returns before anything is sent and
            // prints nothing of its own.
            if (!args.GetValueForArgument("Username", out userName))
                return;
            string password;
            if (!args.GetValueForArgument("Password", out password))
                return;
            DanteAPI.DomainHandler.RequestInitiateConnection(new InitiateConnectionRequest(userName, password)
            {
                Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
            });
        }
    }
}
