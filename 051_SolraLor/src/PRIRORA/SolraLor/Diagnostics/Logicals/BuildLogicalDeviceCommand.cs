/*
 * Implements the BUILD diagnostic command, which turns a comma separated list of domain names into
 * a new logical device. Execute resolves the names and keeps the domains that carry signals. It
 * groups them by the signals they carry and numbers each group's members by position, so each
 * group becomes one OrderedAddressSet slot. The slots, the given name and a new HostID form the
 * LogicalDevice passed to the registry, and the outcome is printed to the console.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using SolraLor;

namespace PRIRORA.SolraLor.Diagnostics.Logicals
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class BuildLogicalDeviceCommand : LogicalsCommand
    {
        private const string NameArgument = "name";
        private const string DomainNamesArgument = "domainNames";
        /// <summary>
        /// Both collaborators arrive through the importing constructor and are used only by
        /// Execute.
        /// </summary>
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;

        [ImportingConstructor]
        private BuildLogicalDeviceCommand (
            [Import]LogicalDevicesRegistry logicalDevicesRegistry,
            [Import]DomainsManager domainsManager
            )
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Builds a new Cmd description on each read: both arguments are mandatory, and Execute is
        /// the callback the interpreter invokes.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                var name = "BUILD";
                var description = "Builds a logical device as specified.";
                var callback = new CmdArgsDelegate(Execute);
                var arguments = new Argument[]
                            {
                                  new MandatoryArgument (NameArgument,"Name of the new logical device."),
                                  new MandatoryArgument (DomainNamesArgument,"Full domain names of components to be added to the logical, in order and comma separated."),
                            };
                return new Cmd(name, description, callback, arguments);
            }
            
        }

        private void Execute (UserArgumentValues args)
        {
            try
            {
                string name;
                // A missing argument ends the command with no output.
                if (!args.GetValueForArgument(NameArgument, out name)) return;

                string domainNames;
                if (!args.GetValueForArgument(DomainNamesArgument, out domainNames)) return;

                // Domains are resolved in the order written, and that order later becomes each
                // domain's index within its signal group. Channel domains are sources or
                // destinations: Both resolves a name of either.
                var found = Extensions.ResolveDomains(
                            domainNames,
                            this.domainsManager,
                            IoStyle.Both);

                // Domains that do not implement ICarriesSignals are dropped without notice. The
                // LINQ chain stays lazy until ToArray below, so errors raised while grouping also
                // reach the catch.
                var signalCarryingDomains = found.Where(CarriesSignals);

                // GroupBy keeps groups in the order each key first appears and members in input
                // order, so A(audio), B(video), C(audio) yields audio [A, C] and then video [B].
                var grouped = signalCarryingDomains.GroupBy(GetCarriedSignals);

                // Each group becomes one slot: in the example, audio gives {0: A, 1: C} and video
                // gives {0: B}. Indexes restart at zero per group, so dictionary keys never
                // collide.
                var slots = grouped.Select(IndexDomains)
                                   .Select(ToIndexedDictionary)
                                   .Select(ToOrderedAddressSet)
                                   .ToArray();

                // No slots means no resolved name was a signal carrying domain, so nothing is
                // registered.
                if (slots.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from {0}.", domainNames);
                    return;
                }

                var newLogicalDevice = new LogicalDevice(name, slots, new HostID());

                // A null result from the registry is reported as a failure.
                if (logicalDevicesRegistry.RegisterLogicalDevice(newLogicalDevice) != null)
                {
                    Console.WriteLine("Registered new logical device {0}.", name);
                }
                else
                {
                    Console.WriteLine("Failed to register new logical device {0}.", name);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error running command: {0}", e.Message);
            }
        }

        private static bool CarriesSignals (Domain domain)
        {
            return domain is ICarriesSignals;
        }

        private static Signals GetCarriedSignals (Domain domain)
        {
            return ((ICarriesSignals)domain).CarriedSignals;
        }

        private static IEnumerable<IndexedDomain<Domain, ushort>> IndexDomains (IGrouping<Signals, Domain> group)
        {
            return group.Select(CreateIndexedDomain);
        }

        private static Dictionary<ushort, Domain> ToIndexedDictionary (IEnumerable<IndexedDomain<Domain, ushort>> indexedDomains)
        {
            return indexedDomains.ToDictionary(GetIndex, GetDomain);
        }

        private static OrderedAddressSet ToOrderedAddressSet (Dictionary<ushort, Domain> domainsByIndex)
        {
            return new OrderedAddressSet(domainsByIndex);
        }

        /// <summary>
        /// Fits the Select overload that supplies an index, so index is the domain's zero-based
        /// position within its signal group, narrowed to ushort.
        /// </summary>
        private static IndexedDomain<Domain, ushort> CreateIndexedDomain (Domain domain, int index)
        {
            return
                new IndexedDomain
                    <Domain, ushort>(domain, (ushort) index);
        }

        private static ushort GetIndex (IndexedDomain<Domain, ushort> indexedDomain)
        {
            return indexedDomain.index;
        }

        private static Domain GetDomain (IndexedDomain<Domain, ushort> indexedDomain)
        {
            return indexedDomain.domain;
        }
    }
}
