/*
 * Registers "QueryWritePermission", which asks the domain handler whether the current user may
 * write a given capability, optionally on a named device. The capability text must parse as a
 * DanteCapability; otherwise the command lists the capabilities and sends nothing. The answer
 * comes back through OnQueryWritePermissionResponse, which prints either the permission or the
 * error string.
 */
using System;


using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

using DanteFacade;
using DanteFacade.Domains;

using Command = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ServerService : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                            "QueryWritePermission"
                          , "Query whether the current user has write permission for a capability on a device"
                          , RunCommand
                          , new OptionalArgument(
                                     "Capability"
                                   , "The Dante capability"
                                   )
                          , new OptionalArgument(
                                     "DeviceName"
                                   , "The name of the device to query"
                                   )
                          );
            }
        }

        private void RunCommand(UserArgumentValues args)
        {
            string capabilityArg;
            DanteCapability capability;
            // A missing capability and an unparsable one both lead to the listing. This
            // Enum.TryParse overload is case-sensitive, so the text must match a member's spelling
            // exactly.
            if (!args.GetValueForArgument("Capability", out capabilityArg)
             || !Enum.TryParse(capabilityArg, out capability))
            {
                PrintCapabilities();
                return;
            }

            string deviceName;
            // DeviceName is optional, so the result of the read is ignored and the request is
            // built with whatever value it leaves.
            args.GetValueForArgument("DeviceName", out deviceName);

            var query = new QueryWritePermissionRequest(capability, deviceName)
                            {
                                 Callback = OnQueryWritePermissionResponse
                            };
            DanteAPI.DomainHandler.QueryWritePermissions(query);
        }
        /// <summary>
        /// Prints each DanteCapability on its own line, in the order Enum.GetValues returns them,
        /// sorted by underlying value.
        /// </summary>
        void PrintCapabilities()
        {
            Console.WriteLine("Dante capabilities are:");
            foreach (var capability in (DanteCapability[])Enum.GetValues(typeof(DanteCapability)))
            {
                Console.WriteLine(capability);
            }
        }

        /// <summary>
        /// On success, HasWritePermission becomes "read/write" or "read only". A null or empty
        /// DeviceName becomes "on a device"; a device named Amp1 gives "on device Amp1". On failure
        /// only ErrorString is shown.
        /// </summary>
        void OnQueryWritePermissionResponse(QueryWritePermissionRequest request)
        {
            if (request.WasSuccessful)
            {
                var permissionType = request.HasWritePermission ? "read/write" : "read only";
                var deviceString = string.IsNullOrEmpty(request.DeviceName) ? 
                                   "on a device" : 
                                   String.Format("on device {0}", request.DeviceName);
                Console.WriteLine(
                        "User has {0} permission for capability {1} {2}"
                      , permissionType
                      , request.Capability
                      , deviceString);
            }
            else
            {
                Console.WriteLine(
                        "Failed to query write permissions with {0}"
                       , request.ErrorString);
            }
        }
    }
}
