/*
 * Registers a "SetCurrentDomain" command that turns a domain name into a SetCurrentDomainRequest
 * for the domain handler. Names that IsAdHocDomainName accepts are replaced by
 * DanteDomainUuid.AdHoc, so the request carries that identifier instead of the typed text. Any
 * other name is sent as typed. Each branch attaches its own completion callback, and both
 * callbacks print a line in the same succeeded/failed format.
 */
using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using PRIRORA.DanteDotNet.Domains;

using DanteFacade.Domains;

using System;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ClientSite : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                            "SetCurrentDomain"
                          , "Sets the current domain"
                          , RunCommand
                          , new MandatoryArgument(
                                     "Name"
                                   , "Name of the domain to make current"
                                   )
                          );
            }
        }

        /// <summary>
        /// Returns without sending anything if the Name argument cannot be read.
        /// </summary>
        private void RunCommand(UserArgumentValues args)
        {
            string domainName;
            if (!args.GetValueForArgument("Name", out domainName))
            { return; }

            // The ad hoc check comes first; without it, an ad hoc name would go out as an ordinary
            // named domain.
            if (domainName.IsAdHocDomainName())
            {
                DanteAPI.DomainHandler.RequestSetCurrentDomain(
                                            new SetCurrentDomainRequest(
                                                    DanteDomainUuid.AdHoc
                                                    )
                                                    {
                                                            Callback = OnSetAdHocDomainCompleted
                                                    }
                                            );
            }
            else
            {
                DanteAPI.DomainHandler.RequestSetCurrentDomain(
                                            new SetCurrentDomainRequest(
                                                      domainName
                                                   )
                                                   {
                                                           Callback = OnSetNamedDomainCompleted
                                                   }
                                            );
            }
        }

        #region helper routines
        /// <summary>
        /// Completion for the ad hoc branch; reports the request and its WasSuccessful flag.
        /// </summary>
        void OnSetAdHocDomainCompleted(SetCurrentDomainRequest request)
        {
            Console.WriteLine(
                    "Request ({0}) {1}"
                  , request
                  , request.WasSuccessful ? "succeeded" : "failed"
                  );
        }
        /// <summary>
        /// Completion for the named branch. It prints the same format as the ad hoc callback.
        /// </summary>
        void OnSetNamedDomainCompleted(SetCurrentDomainRequest request)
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
