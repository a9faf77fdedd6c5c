using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Linq;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{

    /// <summary>
    /// Provides command which defines a logical I/O device.
    /// </summary>
    internal sealed class LineService
    {

        /// <summary>
        /// The name argument of the command.
        /// </summary>
        private const string nameArgument = "name";

        /// <summary>
        /// The domainNames argument of the command.
        /// </summary>
        private const string domainNamesArgument = "domainNames";

        /// <summary>
        /// Logical device registry to be defined by the command.
        /// </summary>
        private readonly LogicalDevicesRegistry logicalDevices;

        /// <summary>
        /// Domain registry from which logical devices are defined.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// Initalises a provider of commands for defining logical devices from server domains.
        /// </summary>
        /// <param name="logicalDeviceRegistry">
        /// The logical device registry to be defined by the commands.
        /// </param>
        /// <param name="domainRegistry">
        /// The domain registry from which logical devices are defined.
        /// </param>
        internal LineService(LogicalDevicesRegistry logicalDeviceRegistry, DomainsManager domainRegistry)
        {
            logicalDevices = logicalDeviceRegistry;
            domains = domainRegistry;
        }

        /// <summary>
        /// Provides command for defining a logical I/O device.
        /// </summary>
        public CmdBase SearchResource
        {

            get
            {

                return new Cmd
                (

                    "BUILD",
                    "Builds a logical device as specified.",
                    buildLogicalDevice,
                    new MandatoryArgument(nameArgument, "Name of the new logical device."),
                    new MandatoryArgument(domainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated.")

                );

            }

        }

        /// <summary>
        /// Defines a named logical I/O device which references the specified list of domains. 
        /// </summary>
        /// <param name="args">
        /// Arguments passed to the command.
        /// </param> 
        private void buildLogicalDevice(UserArgumentValues args)
        {

            try
            {
                // Both arguments are mandatory, so these early returns are silent and rely on the
                // interpreter having already rejected a call that lacks them.
                if (!args.GetValueForArgument(nameArgument, out string name))
                {
                    return;
                }

                if (!args.GetValueForArgument(domainNamesArgument, out string domainNames))
                {
                    return;
                }

                // Only domains that carry signals are kept, and they are grouped by the signals
                // they carry. Within a group, each domain is keyed by its position, so three
                // domains with the same signals become one set keyed 0, 1 and 2 in the order they
                // were given. The ushort cast wraps past 65535 and ToDictionary throws on a
                // duplicate key, which the catch below reports.
                OrderedAddressSet[] designConnections =
                    StubHelper.SplitToolbox(domainNames, domains, default(IoStyle))
                    .Where(domain => domain is ICarriesSignals)
                    .GroupBy(domain => (domain as ICarriesSignals).CarriedSignals)
                    .Select(group => group.Select((D, I) => new MethodQueue<Domain, ushort>(D, (ushort)I)))
                    .Select(indexedDomains => indexedDomains.ToDictionary(indexedDomain => indexedDomain.index, indexedDomain => indexedDomain.domain))
                    .Select(components => new OrderedAddressSet(components)).ToArray();

                // This is reached when every named domain failed to resolve or none carries
                // signals.
                if(designConnections.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from " + domainNames + ".");
                    return;

                }

                // The host ID is left at its default, so the device is not bound to a particular
                // host here.
                LogicalDevice device = new LogicalDevice(name, designConnections, default(HostID));

                // A null result from the registry means it refused the device, for example because
                // of a clash.
                if(logicalDevices.RegisterLogicalDevice(device) != null)
                {
                    Console.WriteLine("Registered new logical device " + name + ".");
                } else
                {
                    Console.WriteLine("Failed to register new logical device " + name + ".");
                }
            } 
            catch(Exception e)
            {

                // Any failure while resolving or building is printed instead of being passed up to
                // the command loop.
                Console.WriteLine("Error running command: " + e.Message);

            }    

        }

    }

}
