/*
 * Registers an "InitiateConnection" command that takes a user name and a password. It wraps them
 * in an InitiateConnectionRequest and hands that to the domain handler. The call returns without
 * waiting. The outcome arrives later through OnRequestCompleted, which prints whether the request
 * succeeded.
 */
using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

using DanteFacade.Domains;

using System;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ActivatorManager : Command
    {
        /// <summary>
        /// Builds a new command description on each read, with both arguments mandatory and
        /// RunCommand as the handler.
        /// </summary>
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                            "InitiateConnection"
                          , "Initiate a connection to the domain manager"
                          , RunCommand
                          , new MandatoryArgument(
                                     "Username"
                                   , "User name to connect with"
                                   )
                          , new MandatoryArgument(
                                     "Password"
                                   , "Password to connect with"
                                   )
                          );
            }
        }

        /// <summary>
        /// Reads both arguments and returns quietly if either cannot be read, so no request is sent
        /// with a missing credential.
        /// </summary>
        private void RunCommand(UserArgumentValues args)
        {
            string username;
            if (!args.GetValueForArgument("Username", out username))
            { return; }

            string password;
            if (!args.GetValueForArgument("Password", out password))
            { return; }

            DanteAPI.DomainHandler.RequestInitiateConnection(
                                        new InitiateConnectionRequest(username, password) 
                                              {
                                                  Callback = OnRequestCompleted
                                              });

        }

        #region helper routines
        /// <summary>
        /// Completion callback attached to the request. It prints the request's own text and a
        /// succeeded or failed word taken from WasSuccessful.
        /// </summary>
        void OnRequestCompleted(InitiateConnectionRequest request)
        {
            Console.WriteLine(
                    "Request ({0}) {1}"
                  , request
                  , request.WasSuccessful ? "succeeded" : "failed"
                  );
        }
        #endregion
    }
}
