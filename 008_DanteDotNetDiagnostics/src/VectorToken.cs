/*
 * Registers "SetManualDdm", which sends a host and port to the domain handler as a
 * SetManualDdmRequest for a Domain Manager connection without discovery. It reports success or
 * failure from the completion callback.
 */
using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

using DanteFacade.Domains;

using System;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class VectorToken : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                            "SetManualDdm"
                          , "Manually configures a Domain Manager connection, bypassing discovery."
                          , RunCommand
                          , new MandatoryArgument(
                                     "HostnameOrIpAddress"
                                   , "Hostname or IP address to connect to"
                                   )
                          , new MandatoryArgument(
                                     "Port"
                                   , "Port to connect to"
                                   )
                          );
            }
        }

        /// <summary>
        /// Returns without sending a request if the host cannot be read or the port cannot be read
        /// as an unsigned 32-bit number.
        /// </summary>
        private void RunCommand(UserArgumentValues args)
        {
            string hostnameOrIpAddress;
            if (!args.GetValueForArgument("HostnameOrIpAddress", out hostnameOrIpAddress))
            { return; }

            uint port;
            if (!args.GetUInt32ValueForArgument("Port", out port))
            { return; }

            // The port is read as uint, but the request takes ushort. In an unchecked context the
            // cast keeps only the low 16 bits, so 70000 would become 4464.
            DanteAPI.DomainHandler.RequestSetManualDdm(
                            new SetManualDdmRequest(hostnameOrIpAddress, (ushort)port)
                             {
                                 Callback = OnRequestCompleted
                             }
                        );
        }

        #region helper routines
        /// <summary>
        /// Prints the request's text and succeeded or failed from WasSuccessful.
        /// </summary>
        void OnRequestCompleted(SetManualDdmRequest request)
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
