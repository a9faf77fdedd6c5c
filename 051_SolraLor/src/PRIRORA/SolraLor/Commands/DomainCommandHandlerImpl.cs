/*
 * Implements the Domain console command: its callback, ShowCommand, reads the parsed arguments and
 * then either renames one resolved domain or prints domains or their parameters. Without a domain
 * argument it lists the top level hosts, or the aliased domains when the aliases switch is given.
 * With a domain argument it resolves that domain through DomainResolver and applies the status
 * filter and an optional recursion depth. Domain listings go through a DomainsPrinter made once in
 * the constructor, and parameter listings go through a ParametersPrinter made for each call. All
 * output goes to the console, and any exception inside the handler is reported there rather than
 * propagated.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor.Commands
{
	#region Groups/Instances (terminal printing methods)
	//
	// Domain (info) command
	//
	// The logic for the command is encapsulated within the class below.
	//
	internal sealed class DomainCommandHandlerImpl
	{
		#region Object model
		// Argument definitions for Domain command
		private const string DomainArg = "domain";
		private const string NameArg = "name";
		public const string StatusArg = "status";
		public const string RecursionArg = "recursion";
		public const string VerboseArg = "verbose";
		public const string AliasesArg = "aliases";
		public const string ParametersArg = "parameters";
		private readonly NetManager _domainManager;
		private readonly DomainsPrinter _domainPrinter;

		/// <summary>
		/// Constructor for the domain command handler implementation class.
		/// </summary>
		/// <param name="domainManager">Domain manager for the network to work with</param>
		internal DomainCommandHandlerImpl(NetManager domainManager)
		{
			_domainManager = domainManager;
			// The printer wraps the same manager as the handler, so listings and lookups work on
			// one table.
			_domainPrinter = new DomainsPrinter(_domainManager);
		}

		/// <summary>
		/// Command suitable for adding to the top level of a driver command line interface
		/// </summary>
		public CmdBase Command
		{
			get
			{
				// A new Cmd is built on every get. The description placeholders are filled with
				// the local host name and the accepted address forms, and the status help lists
				// every NetworkStatus name, separated by commas.
				var domainCommand = new Cmd("Domain",
					"Get domain info and set parameters. Provide no arguments to see all top level domains.",
					ShowCommand, new OptionalArgument(
						DomainArg,
						"Domain to show info about ('{0}' for local host) {1}.", Host.LocalHostName, "(dot-separated, numerical address OR domain name)"),
						new SwitchValueArgument('n', NameArg, "Name to set the domain to."),
						new SwitchValueArgument('s', StatusArg, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
						new SwitchValueArgument('r', RecursionArg, "Display sub-domains to a given number of recursions (positive number)."),
						new SwitchArgument('v', VerboseArg, "Display verbose information instead of a summary."),
						new SwitchArgument('a', AliasesArg, "Display only domains that have aliases."),
						new SwitchArgument('p', ParametersArg, "Display parameters of the domains rather than the domains themselves.")
				);
				return domainCommand;
			}
		}

		private void ShowCommand(UserArgumentValues values)
		{
			try
			{
				bool verboseOutput = values.ArgumentIsPresent(VerboseArg);
				bool displayParameters = values.ArgumentIsPresent(ParametersArg);
				NetworkStatus? requiredStatus;
				NetworkStatus theRequiredStatus;
				// When GetEnumValueForArgument returns false, requiredStatus stays null, and every
				// later filter treats null as no status filter.
				if (values.GetEnumValueForArgument(StatusArg, out theRequiredStatus))
					requiredStatus = theRequiredStatus;
				else
					requiredStatus = null;
				string domainArg;
				if (!values.GetValueForArgument(DomainArg, out domainArg))
				{
					// With no domain given, the aliases switch selects the aliased listing and
					// otherwise the top level hosts are shown; the name value is not used on this
					// path, and the parameters switch only affects the aliased listing.
					if (values.ArgumentIsPresent(AliasesArg))
						ShowDomainsWithAliases(displayParameters, verboseOutput, requiredStatus);
					else
						ShowTopLevelDomains(verboseOutput, requiredStatus);
				}
				else
				{
					var domain = DomainResolver.Resolve(domainArg, _domainManager);
					// An unresolved domain ends the command with no further output from this
					// method.
					if (domain is null)
						return;
					// A name value takes precedence: the domain is renamed, and none of the
					// display options are applied.
					if (values.GetValueForArgument(NameArg, out string newName))
					{
						SetDomainName(domain, newName);
					}
					else
					{
						ShowDomain(domain, values, displayParameters, verboseOutput, requiredStatus);
					}
				}
			}
			catch (Exception exception)
			{
				// Any exception from argument parsing, resolution or printing lands here and is
				// shown as one console line; a non-numeric recursion value is one example.
				Console.WriteLine(
					$"Encountered error: {exception.Message}");
			}
		}

		private void ShowDomainsWithAliases(bool displayParameters, bool verboseOutput, NetworkStatus? requiredStatus)
		{
			// A domain counts as aliased when its Aliasing differs from Domain.NoAlias, and the
			// status test passes every domain when no status was given. ToArray takes one
			// snapshot, which both the count and the printout use.
			var domains = _domainManager.Table.AllDomains.Where(domain => domain.Aliasing != Domain.NoAlias).Where(domain => !requiredStatus.HasValue || domain.NetStatus == requiredStatus.Value).ToArray();
			int count = domains.Length;
			if (count == 0)
			{
				Console.WriteLine("No aliases to display.");
				return;
			}

			if (displayParameters)
			{
				Console.WriteLine($"Querying parameters at {count} aliased domains...");
				PrintDomainParameters(domains, verboseOutput);
			}
			else
			{
				Console.WriteLine($"All aliased domains ({count} in total):");
				_domainPrinter.Print(domains, verboseOutput);
			}
		}

		private void ShowTopLevelDomains(bool verboseOutput, NetworkStatus? requiredStatus)
		{
			var hosts = _domainManager.Table.Hosts;
			// Only the status filter applies here; otherwise the hosts are printed as the table
			// returns them.
			if (requiredStatus != null)
				hosts = hosts.Where(host => host.NetStatus == requiredStatus.Value).ToArray();
			Console.WriteLine($"Top level domains ({hosts.Length} in total):");
			_domainPrinter.Print(hosts, verboseOutput);
		}

		private void ShowDomain(Domain domain, UserArgumentValues values, bool displayParameters, bool verboseOutput, NetworkStatus? requiredStatus)
		{
			PriroraAssert.Assert(domain != null);
			PriroraAssert.Assert(values != null);
			// The recursion text is parsed as a uint, so negative or non-numeric text throws and
			// is reported by ShowCommand; for example, "-r 2" gives 2. With no recursion value the
			// result is null, which selects only the domain itself.
			var recursion = values.GetValueForArgument(RecursionArg, out string recursionNumber) ? (int?)uint.Parse(recursionNumber) : null;
			var selectedDomains = SelectDomain(domain, recursion, requiredStatus);
			// An empty selection prints nothing more here, because SelectDomain has already
			// printed its own message for a nested search.
			if (selectedDomains.Length == 0)
				return;
			if (displayParameters)
				PrintDomainParameters(selectedDomains, verboseOutput);
			else
				_domainPrinter.Print(selectedDomains, verboseOutput);
		}

		/// <summary>
		/// Prints parameters at the requested domains.
		/// </summary>
		/// <param name="domains">Requested domains</param>
		/// <param name="verboseOutput">Whether we need verbose parameters info</param>
		private void PrintDomainParameters(Domain[] domains, bool verboseOutput)
		{
			PriroraAssert.Assert(domains != null);
			// One printer serves every domain in the loop and is disposed after the last one.
			using (var parametersPrinter = new ParametersPrinter(_domainManager))
			{
				foreach (var currentDomain in domains)
				{
					string currentDomainDecoratedString = currentDomain.ToDecoratedString(_domainManager, DecoratedStringFlags.SingleLine);
					var parameterCount = currentDomain.ParameterCount;
					// A domain with no parameters still gets a line, so every requested domain
					// shows up in the output.
					if (parameterCount == 0)
						Console.WriteLine($"No parameters at {currentDomainDecoratedString}.");
					else
					{
						Console.WriteLine($"Parameters at {currentDomainDecoratedString} ({parameterCount} in total):");
						parametersPrinter.Print(currentDomain.ParameterTable, verboseOutput);
					}
				}
			}
		}

		/// <summary>
		/// Select domains based on the request.
		/// </summary>
		/// <param name="baseDomain">Base domain</param>
		/// <param name="recursion">Recursion value from the input</param>
		/// <param name="statusFilter">Status filter</param>
		private Domain[] SelectDomain(Domain baseDomain, int? recursion, NetworkStatus? statusFilter)
		{
			PriroraAssert.Assert(baseDomain != null);
			// A base domain that fails the status filter gives an empty result even when recursion
			// is requested, so its sub-domains are never searched.
			if (statusFilter.HasValue && baseDomain.NetStatus != statusFilter.Value)
				return new Domain[0];
			if (recursion is null)
				return new[] { baseDomain };
			// With recursion, the result is the table's domains nested within the base domain's
			// address up to the given depth, kept only if they match the status filter when one is
			// set.
			var domains = _domainManager.Table.AllDomains.NestedWithin((baseDomain.Address), recursion.Value).Where(domain => !statusFilter.HasValue || domain.NetStatus == statusFilter.Value).ToArray();
			Console.WriteLine(domains.Length == 0
				? $"No domains within {baseDomain.ToDecoratedString(_domainManager, DecoratedStringFlags.SingleLine)} (recursion depth {recursion})."
				: $"Got {domains.Length} domains.");
			return domains;
		}

		/// <summary>
		/// Sets a new name.
		/// </summary>
		/// <param name="domain">Domain to work on</param>
		/// <param name="newName">New name</param>
		private static void SetDomainName(Domain domain, string newName)
		{
			PriroraAssert.Assert(domain != null);
			PriroraAssert.Assert(newName != null);
			domain.Name = newName;
			// The name is read back after the assignment, and success means the stored name equals
			// the requested one; the message shows the value actually stored.
			var result = domain.Name;
			Console.WriteLine(result == newName
				? "Set domain '{0}' name to {1}"
				: "Failed to set domain '{0}' name to {1}", domain, result);
		}
		#endregion Object model
	}
	#endregion Groups/Instances (terminal printing methods)
}
