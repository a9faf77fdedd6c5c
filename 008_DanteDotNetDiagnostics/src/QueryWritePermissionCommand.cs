/*
 * Console command that asks whether the current user may write a given Dante capability,
 * optionally on a named device. If no capability is given, or the given text does not parse, it
 * lists the valid capability names instead. Otherwise it sends the query to the domain handler,
 * and the callback prints the permission found or the failure text.
 */
using DanteFacade;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using System;

namespace DanteDotNet.Diagnostics
{
    internal sealed class QueryWritePermissionCommand : Command
    {
        public QueryWritePermissionCommand()
        {
        }

        public override Cmd Cmd => new Cmd("QueryWritePermission", "Query whether the current user has write permission for a capability on a device", new CmdArgsDelegate(this.Execute), new Argument[2]
        {
      new OptionalArgument("Capability", "The Dante capability"),
      new OptionalArgument("DeviceName", "The name of the device to query")
        });

        private void Execute(UserArgumentValues args)
        {
            string capabilityText;
            DanteCapability result;
            // This TryParse overload is case-sensitive, so a capability name must match in case a
            // name printed by PrintCapabilities; a missing or unparsable value falls back to that
            // list.
            if (!args.GetValueForArgument("Capability", out capabilityText) || !Enum.TryParse<DanteCapability>(capabilityText, out result))
            {
                this.PrintCapabilities();
            }
            else
            {
                string deviceName;
                // DeviceName is optional, so the lookup result is ignored and the request goes out
                // with whatever value came back.
                args.GetValueForArgument("DeviceName", out deviceName);
                DanteAPI.DomainHandler.QueryWritePermissions(new QueryWritePermissionRequest(result, deviceName)
                {
                    Callback = this.OnQueryCompleted
                });
            }
        }

        private void PrintCapabilities()
        {
            Console.WriteLine("Dante capabilities are:");
            foreach (string name in Enum.GetNames(typeof(DanteCapability)))
                Console.WriteLine(name);
        }

        private void OnQueryCompleted(QueryWritePermissionRequest request)
        {
            if (request.WasSuccessful)
            {
                string str = request.HasWritePermission ? "read/write" : "read only";
                // A null or empty device name gives a line such as "User has read only permission
                // for capability X on a device".
                string device = string.IsNullOrEmpty(request.DeviceName) ? "on a device" : string.Format("on device {0}", request.DeviceName);
                Console.WriteLine("User has {0} permission for capability {1} {2}", str, request.Capability, device);
            }
            else
                Console.WriteLine("Failed to query write permissions with {0}", request.ResultString);
        }
    }
}
