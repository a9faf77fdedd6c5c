using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using Console = System.Console;

namespace SolraLor
{
	/// <summary>
	/// Registers commands pertaining to <see cref="Domain"/>s.
	/// </summary>
	internal sealed class ConditionDictionaryDriveConverter
	{
        private const string domainArgument = "domain";
	    private const string nameArgument = "name";
		public const string syncObjectLength = "status";
		public const string activeKeywords = "recursion";
		public const string activeNames = "verbose";
		public const string colorEnabled = "aliases";
		public const string reasonInstance = "parameters";
        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;

		/// <summary>
		/// Constructs a new <see cref="ConditionDictionaryDriveConverter"/>.
		/// </summary>
		/// <param name="routingNetManager">The routing network manager.</param>
		internal ConditionDictionaryDriveConverter(NetManager routingNetManager)
		{
			netManager = routingNetManager;
			domainsPrinter = new DomainsPrinter(netManager);
		}

        public CmdBase DeployCommand =>
            new Cmd(
                "Domain",
                "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                OnDomainCommand,
                new Argument[]
                {
                    new OptionalArgument(
                        domainArgument,
                        string.Format("Domain to show info about ('{0}' for local host) {1}.", Host.ToggleGroupAndAddCommand, "(dot-separated, numerical address OR domain name)")),
                    new SwitchValueArgument('n', nameArgument, "Name to set the domain to."),
                    new SwitchValueArgument('s', syncObjectLength, string.Format("Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ","))),
                    new SwitchValueArgument('r', activeKeywords, "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument('v', activeNames, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', colorEnabled, "Display only domains that have aliases."),
                    new SwitchArgument('p', reasonInstance, "Display parameters of the domains rather than the domains themselves."),
                });

        private void OnDomainCommand(UserArgumentValues args)
		{
			try
			{
				var verbose = args.ArgumentIsPresent(activeNames);
				var displayParameters = args.ArgumentIsPresent(reasonInstance);
				NetworkStatus? status = null;
				// An unparsable status leaves the filter off rather than failing, so every status
				// is shown.
				if (args.GetEnumValueForArgument<NetworkStatus>(syncObjectLength, out var parsedStatus))
				{
					status = parsedStatus;
				}

				// With no domain given, the aliases switch picks between aliased domains and
				// top-level hosts, and the name switch has no effect.
				if (!args.GetValueForArgument(domainArgument, out var domainIdentifier))
				{
					// No domain info was specified. Print all we have.
					if (args.ArgumentIsPresent(colorEnabled))
					{
						PrintAliasedDomains(displayParameters, verbose, status);
					}
					else
					{
						PrintTopLevelDomains(verbose, status);
					}

					return;
				}
					
				// Yields null when the identifier cannot be resolved, so the command ends silently
				// here with nothing printed.
				var host = OutlineStackDriveConverter.OrderResource(domainIdentifier, netManager);

				if (host == null)
				{
					return;
				}

				// A name switch turns the command into a rename, so the status, recursion, verbose
				// and parameters switches are ignored for that call.
				if (args.GetValueForArgument(nameArgument, out var newName))
				{
					RenameDomain(host, newName);
				}
				else
				{
					PrintDomainsAt(host, args, displayParameters, verbose, status);
				}
			}
			catch (Exception ex)
			{
				// Every failure, including a bad recursion number from PrintDomainsAt, ends up
				// here as a single console line instead of escaping the command.
				Console.WriteLine("Encountered error: " + ex.Message);
			}
		}

		/// <summary>
		/// Prints all domains that are aliased.
		/// </summary>
		/// <param name="displayParameters">True if domain parameters should be displayed instead of the domains themselves.</param>
		/// <param name="verbose">True for more parameters.</param>
		/// <param name="status">The status to filter by, or <see langword="null"/> to disable filtering.</param>
		private void PrintAliasedDomains(bool displayParameters, bool verbose, NetworkStatus? status)
		{
            // Filters run on the whole table, so "No aliases to display" also shows when aliases
            // exist but none match the status.
            var aliasedDomains = netManager.Table.AllDomains.Where(domain => domain.Aliasing != Domain.NoAlias)
                                                  .Where(domain => !status.HasValue || domain.NetStatus == status.Value)
                                                  .ToArray();

			var aliasCount = aliasedDomains.Length;

			if (aliasCount == 0)
			{
                Console.WriteLine ("No aliases to display.");
            }
			else if (displayParameters)
			{
                Console.WriteLine (string.Format ("Querying parameters at {0} aliased domains...", aliasCount));

				PrintParameters (aliasedDomains, verbose);
			}
			else
			{
                Console.WriteLine (string.Format ("All aliased domains ({0} in total):", aliasCount));

				domainsPrinter.Print(aliasedDomains, verbose);
			}
		}

		/// <summary>
		/// Prints all top-level domains.
		/// </summary>
		/// <param name="verbose">True for more parameters.</param>
		/// <param name="status">The status to filter by, or <see langword="null"/> to disable filtering.</param>
		private void PrintTopLevelDomains(bool verbose, NetworkStatus? status)
		{
            var hostsToPrint = netManager.Table.Hosts;

			// Hosts is copied only when filtering, so an unfiltered listing prints the table's own
			// array.
			if (status != null)
			{
				hostsToPrint = hostsToPrint.Where(host => host.NetStatus == status.Value).ToArray();
			}

            Console.WriteLine(string.Format("Top level domains ({0} in total):", hostsToPrint.Length));

			domainsPrinter.Print(hostsToPrint, verbose);
		}

        /// <summary>
        /// Prints domains at a specified address.
        /// </summary>
        /// <param name="host">The first domain.</param>
        /// <param name="arg">The argument values.</param>
        /// <param name="displayParameters">True for parameters instead of domains.</param>
        /// <param name="verbose">True for more parameters.</param>
        /// <param name="status">The status to filter by, or <see langword="null"/> to disable filtering.</param>
        private void PrintDomainsAt(Domain host, UserArgumentValues arg, bool displayParameters, bool verbose, NetworkStatus? status)
		{
			PriroraAssert.Assert(host != null);
			PriroraAssert.Assert(arg != null);

			int? numberOfLayers = null;
			if (arg.GetValueForArgument(ConditionDictionaryDriveConverter.activeKeywords, out var layerString))
			{
				// Parsing as uint rejects negative and non-numeric input with an exception; the
				// cast then turns values above int.MaxValue into negative depths.
				numberOfLayers = (int)uint.Parse(layerString);
			}

			var resultDomains = GetDomains (host, numberOfLayers, status);

			// An empty result prints nothing more here; GetDomains has already reported why when
			// recursion was asked for.
			if (resultDomains.Length != 0)
			{
				if (displayParameters)
				{
					PrintParameters (resultDomains, verbose);
				}
				else
				{
					domainsPrinter.Print (resultDomains, verbose);
				}
			}
		}

		/// <summary>
		/// Prints the parameters of a set of domains.
		/// </summary>
		/// <param name="domains">The domains.</param>
        /// <param name="verbose">True to print extra information.</param>
        private void PrintParameters(Domain[] domains, bool verbose)
		{
			PriroraAssert.Assert(domains != null);

			// A single printer is shared across all domains and disposed once the loop ends.
			using (var par = new ParametersPrinter (netManager))
			{
				foreach (var domain in domains)
				{
					var decoratedDomain = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
					var paramCount = domain.ParameterCount;

					// Domains with no parameters get a note rather than an empty table.
					if (paramCount == 0)
					{
						Console.WriteLine("No parameters at " + decoratedDomain + ".");
					}
					else
					{
						Console.WriteLine (string.Format ("Parameters at {0} ({1} in total):", decoratedDomain, paramCount));

						par.Print (domain.CheckTextFileAndAddCommand, verbose);
					}
				}
			}
		}

		/// <summary>
		/// Returns an array of the domain, without recursion, or an array of the domain and it's children.
		/// </summary>
		/// <param name="host">The domain.</param>
		/// <param name="recursionDepth">Can be null to disable recursion.</param>
		/// <param name="req">If not null, return only domains whose connection status matches this value.</param>
		/// <returns></returns>
		private Domain[] GetDomains(Domain host, int? recursionDepth, NetworkStatus? req)
		{
			PriroraAssert.Assert(host != null);

			// The status filter is checked on the given domain first, so a non-matching host hides
			// its sub-domains even when recursion is on.
			if (req.HasValue && host.NetStatus != req.Value)
			{
				return new Domain[0];
			}
            
			// Without a recursion depth only the domain itself is returned, and no count line is
			// printed.
			if (!recursionDepth.HasValue)
			{
				return new [] { host };
			}
				
			// The result is filtered by status after NestedWithin, so the printed count covers
			// only the matching domains.
			var allDomains = netManager.Table.AllDomains.NestedWithin(host.Address, recursionDepth.Value).Where(domain => !req.HasValue || domain.NetStatus == req.Value).ToArray();

            if (allDomains.Length == 0)
            {
                Console.WriteLine(
                    $"No domains within {host.ToDecoratedString(DecoratedStringFlags.SingleLine)} (recursion depth {recursionDepth}).");
            }
            else
            {
                Console.WriteLine(
                    $"Got {allDomains.Length} domains.");
            }

			return allDomains;
        }

		/// <summary>
		/// Change the name of a domain.
		/// </summary>
		/// <param name="host">The domain.</param>
		/// <param name="newName">The new name.</param>
		private static void RenameDomain(Domain host, string newName)
		{
			PriroraAssert.Assert(host != null);
			PriroraAssert.Assert(newName != null);

			// The name is read back after the Name setter runs, since it can differ from the
			// request; that difference is what is reported as failure.
			host.Name = newName;
			var actualName = host.Name;

			Console.WriteLine(actualName == newName ? "Set domain '{0}' name to {1}"     : "Failed to set domain '{0}' name to {1}", host, actualName);
		}
	}
}
