/*
 * Console command that makes a named domain current. A name recognised as the ad hoc domain is
 * sent as the fixed AdHoc UUID; any other name is sent as text. Either request prints its outcome
 * when it completes.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using PRIRORA.DanteDotNet.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SetCurrentDomainCommand : Command
    {
        public SetCurrentDomainCommand()
        {
        }

        public override Cmd Cmd => new Cmd("SetCurrentDomain", "Sets the current domain", new CmdArgsDelegate(this.Execute), new Argument[1]
        {
      new MandatoryArgument("Name", "Name of the domain to make current")
        });

        private void Execute(UserArgumentValues args)
        {
            string tempValue;
            if (!args.GetValueForArgument("Name", out tempValue))
                return;
            // The ad hoc domain is addressed by its UUID rather than by name, so this check has to
            // decide which SetCurrentDomainRequest constructor is used.
            if (tempValue.IsAdHocDomainName())
                DanteAPI.DomainHandler.RequestSetCurrentDomain(new SetCurrentDomainRequest(DanteDomainUuid.AdHoc)
                {
                    Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
                });
            else
                DanteAPI.DomainHandler.RequestSetCurrentDomain(new SetCurrentDomainRequest(tempValue)
                {
                    Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
                });
        }
    }
}
