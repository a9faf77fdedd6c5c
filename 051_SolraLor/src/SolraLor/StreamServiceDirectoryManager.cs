/*
 * Creates and exposes the host domain named Logicals, under which all logical sub-hosts sit. The
 * constructor registers it once. PublishPartition resolves its address by name on every read, and
 * LogicalsHost turns that address back into the Host.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using System;

namespace SolraLor
{
    internal sealed class StreamServiceDirectoryManager : GroupEventArgsDirectoryManager, IProvidesLogicalsHost
    {
        private const string LogicalsName = "Logicals";

        internal StreamServiceDirectoryManager()
        {
            // Registration runs in the constructor, so a failed registration means no instance is
            // created.
            RegisterLogicalsHost();
        }

        public Address PublishPartition
        {
            get
            {
                var domainName =
                new DomainName(LogicalsName);

                var address = DetachPackage.Resolve(domainName);
                return address;
            }
        }

        public Host LogicalsHost
        {
            get
            {
                var address = PublishPartition;

                Host host;
                // Both checks must pass: the resolved address has to be a host address and its
                // domain a Host, otherwise this throws.
                if (address.IsHostID && (host = DetachPackage.GetDomain(address) as Host) != null)
                {
                    return host;
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsName);
            var classification = new Classification(LogicalsName);
            var host = new Host(LogicalsName, deviceId, classification)
            {
                NetStatus = NetworkStatus.Online
            };

            if (!DetachPackage.RegisterDomain(host))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
