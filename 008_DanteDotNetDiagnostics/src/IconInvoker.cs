/*
 * Registers "STOpDiscovery". It sends a plain DomainHandlerRequest asking the domain handler to
 * stop automatic Domain Manager discovery, and prints the outcome from the completion callback.
 */
using System;

using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

using DanteFacade.Domains;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class IconInvoker : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                        "STOpDiscovery"
                    , "Stop automatic discovery of DDM"
                    , RunCommand
                    );
            }
        }

        /// <summary>
        /// The request carries no data beyond its callback, and the call returns without waiting
        /// for the result.
        /// </summary>
        private void RunCommand()
        {
            DanteAPI.DomainHandler.RequestStopDiscovery(
                                        new DomainHandlerRequest()
                                            {
                                                 Callback = OnRequestCompleted
                                            }
                                        );
        }

        #region helper routines
        /// <summary>
        /// Prints the request's text and succeeded or failed from WasSuccessful.
        /// </summary>
        void OnRequestCompleted(DomainHandlerRequest request)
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
