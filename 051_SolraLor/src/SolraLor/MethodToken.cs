/*
 * Builds a logical device through the 'BUILD' command. BuildDevice resolves the listed domain
 * names and keeps those that carry signals. It groups them by the signals they carry and turns
 * each group into an OrderedAddressSet indexed by the order given. The sets go into a new
 * LogicalDevice that is registered with the LogicalDevicesRegistry. Exceptions are caught and
 * printed.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.CmdInterp;
using System;
using PRIRORA.NetworkTypes;
using System.Linq;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Command builder for 'BUILD' command
	/// </summary>
	internal sealed class MethodToken
	{
		private const string NameArgument = "name";
		private const string DomainNamesArgument = "domainNames";

		private readonly LogicalDevicesRegistry logicalDevicesRegistry;
		private readonly DomainsManager domainsManager;

		internal MethodToken(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager)
		{
			this.logicalDevicesRegistry = logicalDevicesRegistry;
			this.domainsManager = domainsManager;
		}

		/// <summary>
		/// Each read builds a new Cmd. The order of the names in domainNames matters, because it
		/// sets each component's index.
		/// </summary>
		public CmdBase DeployDeployment
		{
			get
			{
				return new Cmd("BUILD", 
					  "Builds a logical device as specified.",
					  BuildDevice,
					  new MandatoryArgument(NameArgument, "Name of the new logical device."),
					  new MandatoryArgument(DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated."));
			}
		}

		private void BuildDevice(UserArgumentValues args)
		{
			try
			{
				string nameString;

				if (!args.GetValueForArgument(NameArgument, out nameString))
					return;

				string domainNameString;

				if (!args.GetValueForArgument(DomainNamesArgument, out domainNameString))
					return;

				// Domains that are not ICarriesSignals are dropped. GroupBy keeps the input order
				// within each group, and the position in the group becomes a ushort index. For
				// example, "a,b,c", where a and c carry X and b carries Y, gives the sets {0:a,
				// 1:c} and {0:b}.
				OrderedAddressSet[] setsSet = TemplateInvoker.RemoveMenuItem(domainNameString, domainsManager)
					.Where(domain => domain is ICarriesSignals)
					.GroupBy(domain => ((ICarriesSignals) domain).CarriedSignals)
					.Select(group => group.Select((domain, index) => new StoreTable<Domain, ushort>(domain, (ushort) index)))
					.Select(entries => entries.ToDictionary(entry => entry.index, entry => entry.domain))
					.Select(components => new OrderedAddressSet(components)).ToArray();

				// No set means no named domain both resolved and carried signals, so nothing is
				// registered.
				if (setsSet.Length == 0)
				{
					Console.WriteLine("No suitable domains resolved from " + domainNameString + ".");
					return;
				}

				// The device is created with a default HostID.
				LogicalDevice device = new LogicalDevice(nameString, setsSet, new HostID());

				// A non-null return from RegisterLogicalDevice is taken as success.
				if (logicalDevicesRegistry.RegisterLogicalDevice(device) != null)
					Console.WriteLine("Registered new logical device " + nameString + ".");
				else
					Console.WriteLine("Failed to register new logical device " + nameString + ".");
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error running command: " + ex.Message);
			}
		}
	}
}
