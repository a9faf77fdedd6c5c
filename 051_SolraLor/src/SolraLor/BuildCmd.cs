/*
 * Exposes a BUILD console command that turns comma-separated domain names into a new logical
 * device. RunBuild reads both arguments, GetOrderedAddresses resolves the names into one ordered
 * address set per signal kind, and CreateLogicalDevice registers the result and prints the
 * outcome.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using System;
using System.Linq;

namespace SolraLor
{
	internal sealed class BuildCmd
	{
		private const string LogicalNameArg = "name";

		private const string DomainNamesArg = "domainNames";

		private readonly LogicalDevicesRegistry logicalDevicesRegistry;

		private readonly DomainsManager domainsManager;

		internal BuildCmd(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager)
		{
			this.logicalDevicesRegistry = logicalDevicesRegistry;
			this.domainsManager = domainsManager;
		}

		public CmdBase Build => new Cmd("BUILD", "Builds a logical device as specified.", RunBuild, new Argument[2]
		{
			new MandatoryArgument(LogicalNameArg, "Name of the new logical device."),
			new MandatoryArgument(DomainNamesArg, "Full domain names of components to be added to the logical, in order and comma separated.")
		});

		private void RunBuild(UserArgumentValues userArgValues)
		{
			// Any exception from resolution or registration is printed by message instead of
			// reaching the interpreter.
			try
			{
				// If either argument has no value, the command ends without printing anything.
				if (userArgValues.GetValueForArgument(LogicalNameArg, out string value) && userArgValues.GetValueForArgument(DomainNamesArg, out string value2))
				{
					OrderedAddressSet[] orderedAddresses = GetOrderedAddresses(value2);
					// An empty result, as when no named domain carries signals, stops before any
					// device is created.
					if (orderedAddresses.Length == 0)
					{
						Console.WriteLine("No suitable domains resolved from " + value2 + ".");
						return;
					}
					CreateLogicalDevice(value, orderedAddresses);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error running command: " + ex.Message);
			}
		}

		private void CreateLogicalDevice(string logicalName, OrderedAddressSet[] orderedAddresses)
		{
			LogicalDevice newLogical = new LogicalDevice(logicalName, orderedAddresses, default(HostID));
			// A non-null return from the registry is taken as successful registration.
			if (logicalDevicesRegistry.RegisterLogicalDevice(newLogical) != null)
			{
				Console.WriteLine("Registered new logical device " + logicalName + ".");
			}
			else
			{
				Console.WriteLine("Failed to register new logical device " + logicalName + ".");
			}
		}

		private OrderedAddressSet[] GetOrderedAddresses(string domainNamesCsv)
		{
			// Domains not implementing ICarriesSignals are dropped, and the rest are grouped by
			// CarriedSignals, with keys 0, 1, 2… following input order within each group. Example:
			// "A,B,C", where A and C share one signal kind and B has another, gives {0:A, 1:C}
			// then {0:B}, ordered by each kind's first appearance.
			return (from domain in DomainResolver.ResolveDomains(domainNamesCsv, domainsManager, default(RoutingAssignerArgs.IoStyle))
				where domain is ICarriesSignals
				group domain by ((ICarriesSignals)domain).CarriedSignals into @group
				select @group.Select((Domain nextDomain, int index) => new
				{
					index = (ushort)index,
					domain = nextDomain
				}).ToDictionary(k => k.index, v => v.domain) into d
				select new OrderedAddressSet(d)).ToArray();
		}
	}
}
