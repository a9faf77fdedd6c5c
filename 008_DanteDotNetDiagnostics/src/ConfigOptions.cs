/*
 * Registers "GetAddress", which asks the domain handler for the connected Domain Manager's address
 * and prints it when the response arrives.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using DanteFacade.Domains;

using System;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ConfigOptions : Command
    {
        #region Command
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                        "GetAddress"
                    , "Show the address of the connected Domain Manager"
                    , RunCommand
                    );
            }
        }
        #endregion Command

        /// <summary>
        /// Sends the request and returns at once; all printing happens in the callback.
        /// </summary>
        private void RunCommand()
        {
            DanteAPI.DomainHandler.RequestGetAddress(
                                        new GetAddressRequest()
                                            {
                                                    Callback = OnGetAddressResponse
                                            }
                                        );
        }

        #region helper routines
        /// <summary>
        /// The D4 format zero-pads the port to at least four digits. Port 80 prints as "0080", 8000
        /// as "8000", and 49152 unchanged.
        /// </summary>
        void OnGetAddressResponse(GetAddressRequest request)
        {
            Console.WriteLine(
                    "Address is {0}:{1:D4}"
                  , request.HostnameOrIpAddress
                  , request.Port
                  );
        }

        #endregion
    }
}
