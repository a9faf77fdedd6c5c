/*
 * Console command that points the domain handler at a domain manager given by host and port,
 * bypassing discovery. It prints the request and whether it succeeded when the request completes.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SetManualDdmCommand : Command
    {
        public SetManualDdmCommand()
        {
        }

        public override Cmd Cmd => new Cmd("SetManualDdm", "Manually configures a Domain Manager connection, bypassing discovery.", new CmdArgsDelegate(this.Execute), new Argument[2]
        {
      new MandatoryArgument("HostnameOrIpAddress", "Hostname or IP address to connect to"),
      new MandatoryArgument("Port", "Port to connect to")
        });

        private void Execute(UserArgumentValues args)
        {
            string tempValue;
            if (!args.GetValueForArgument("HostnameOrIpAddress", out tempValue))
                return;
            uint tempValue1;
            // The port is read as a UInt32 and narrowed to ushort for the request; if it can't be
            // read, the command returns silently, as it does for a missing host.
            if (!args.GetUInt32ValueForArgument("Port", out tempValue1))
                return;
            DanteAPI.DomainHandler.RequestSetManualDdm(new SetManualDdmRequest(tempValue, (ushort)tempValue1)
            {
                Callback = request => Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed")
            });
        }
    }
}
