/*
 * Implements the Domain command, which either lists domains or renames a single one on the
 * NetManager it is given. Execute reads the flags first and then branches. With no domain argument
 * it prints either the aliased domains or the top-level hosts. With a domain argument it resolves
 * the address through DiskInvokerMethodTree.PublishLine and then either sets the name or shows the
 * domain, optionally with its nested domains to a given depth. A DomainsPrinter built in the
 * constructor prints domains, while parameters go through a ParametersPrinter that is created per
 * call and disposed afterwards. When a status filter is given, it narrows every listing.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace SolraLor.Domains
{
	/// <summary> Command that prints information about all or one domain. </summary>
	internal sealed class PaneLayoutMethodTree
	{
		#region Args

		private const string DomainArg = "domain";
		private const string NameArg = "name";
		public const string StatusArg = "status";
		public const string RecursionArg = "recursion";
		public const string VerboseArg = "verbose";
		public const string AliasesArg = "aliases";
		public const string ParametersArg = "parameters";

		#endregion

		private readonly NetManager _solraLor;
		/// <summary>
		/// Created once from the same NetManager and reused for every listing this instance prints.
		/// </summary>
		private readonly DomainsPrinter _domainsPrinter;

		/// <param name="solraLor">The NetManager whose domains to show.</param>
		internal PaneLayoutMethodTree(NetManager solraLor)
		{
			_solraLor = solraLor;
			_domainsPrinter = new DomainsPrinter(_solraLor);
		}

		public CmdBase JoinView
		{
			get
			{
				// The short switch letters n, s, r, v, a and p are what users type; the long names
				// are the keys Execute reads back.
				var arguments = new Argument[]
				{
					new OptionalArgument(DomainArg,
						"Domain to show info about ('{0}' for local host) {1}.",
						Host.BuildBitmapAndPublishLine,
						"(dot-separated, numerical address OR domain name)"),

					new SwitchValueArgument('n', NameArg, "Name to set the domain to."),

					new SwitchValueArgument('s', StatusArg, "Net status to filter by: {0}.",
						Enum.GetNames(typeof(NetworkStatus)).AsString()),

					new SwitchValueArgument('r', RecursionArg,
						"Display sub-domains to a given number of recursions (positive number)."),

					new SwitchArgument('v', VerboseArg, "Display verbose information instead of a summary."),
					new SwitchArgument('a', AliasesArg, "Display only domains that have aliases."),
					new SwitchArgument('p', ParametersArg, "Display parameters of the domains rather than the domains themselves.")
				};

				return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all top level domains.", Execute, arguments);
			}
		}

		private void Execute(UserArgumentValues args)
		{
			try
			{
				bool verboseInfoReq = args.ArgumentIsPresent(VerboseArg);
				bool showParameters = args.ArgumentIsPresent(ParametersArg);
				// A status that does not parse as a NetworkStatus becomes null, which means no
				// filtering rather than an error.
				NetworkStatus? onlyWithNetStatus = args.GetEnumValueForArgument<NetworkStatus>(StatusArg, out NetworkStatus _nStatus) ? _nStatus : (NetworkStatus?)null;

				if (!args.GetValueForArgument(DomainArg, out string addressStr))
				{
					// this applies only to top level Domains, without an address string we're done here!
					if (args.ArgumentIsPresent(AliasesArg))
					{
						// The aliases flag has effect only when no domain is given; for a specific
						// domain it is ignored.
						ShowAliasedDomains(showParameters, verboseInfoReq, onlyWithNetStatus);
					}
					else
					{
						ShowTopLevelDomains(verboseInfoReq, onlyWithNetStatus);
					}
				}
				else
				{
					// PublishLine prints its own error when the address cannot be resolved or no
					// domain exists there, so a null here just ends the command.
					Domain domain = DiskInvokerMethodTree.PublishLine(addressStr, _solraLor);
					if (domain == null)
					{
						return;
					}

					// recursion, name flags are ignored in naming mode
					if (args.GetValueForArgument(NameArg, out string name))
					{
						SetName(domain, name);
					}
					else
					{
						ShowDomain(domain, args, showParameters, verboseInfoReq, onlyWithNetStatus);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered error: " + e.Message);
			}
		}

		private void ShowAliasedDomains(bool showParameters, bool verboseInfoReq, NetworkStatus? onlyWithNetStatus)
		{
			// Keeps domains whose Aliasing differs from NoAlias and, when a status is given, whose
			// status matches. The status cast is reached only when the filter is non-null.
			Domain[] aliasedDomains = (from Domain d in _solraLor.Table.AllDomains where d.Aliasing != Domain.NoAlias where onlyWithNetStatus == null || d.NetStatus == (NetworkStatus)onlyWithNetStatus select d).ToArray();
			int aliasedDomainCount = aliasedDomains.Length;
			if (aliasedDomainCount == 0)
			{
				Console.WriteLine("No aliases to display.");
				return;
			}
			if (showParameters)
			{
				Console.WriteLine("Querying parameters at {0} aliased domains...", aliasedDomainCount);
				PrintParameters(aliasedDomains, verboseInfoReq);
			}
			else
			{
				Console.WriteLine("All aliased domains ({0} in total):", aliasedDomainCount);
				_domainsPrinter.Print(aliasedDomains, verboseInfoReq);
			}
		}

		private void ShowTopLevelDomains(bool verboseInfoReq, NetworkStatus? onlyWithNetStatus)
		{
			// otherwise print all top level domains
			Host[] allHosts = _solraLor.Table.Hosts;
			if (onlyWithNetStatus != null)
			{
				// The top-level listing uses the hosts table. The verbose flag is passed on, but
				// the parameters flag is not used on this path.
				allHosts = allHosts.Where(h => h.NetStatus == (NetworkStatus)onlyWithNetStatus).ToArray();
			}
			Console.WriteLine("Top level domains ({0} in total):", allHosts.Length);
			_domainsPrinter.Print(allHosts, verboseInfoReq);
		}

		private void ShowDomain(Domain domain, UserArgumentValues args, bool showParameters, bool verboseInfoReq, NetworkStatus? onlyWithNetStatus)
		{
			PriroraAssert.Assert(domain != null);
			PriroraAssert.Assert(args != null);

			// The recursion value must parse as an unsigned integer; a negative or non-numeric
			// value throws and is reported by the catch in Execute. Without the switch, the depth
			// stays null and only the domain itself is shown.
			int? recursionDepth = args.GetValueForArgument(RecursionArg, out string recursionStr) ? (int?)uint.Parse(recursionStr) : null;
			Domain[] domains = GetDomains(domain, recursionDepth, onlyWithNetStatus);
			// GetDomains prints a message when the nested search is empty. A status mismatch on
			// the domain itself returns empty silently, so that case produces no output at all.
			if (domains.Length == 0)
			{
				return;
			}

			if (showParameters)
			{
				PrintParameters(domains, verboseInfoReq);
			}
			else
			{
				_domainsPrinter.Print(domains, verboseInfoReq);
			}
		}

		private void PrintParameters(Domain[] domainRange, bool verboseInfoReq)
		{
			PriroraAssert.Assert(domainRange != null);

			// The using block disposes the printer once every domain in the range has been
			// handled.
			using (var parametersPrinter = new ParametersPrinter(_solraLor))
			{
				foreach (Domain domain in domainRange)
				{
					string decoratedString = domain.ToDecoratedString(_solraLor, DecoratedStringFlags.SingleLine);
					int paramCount = domain.ParameterCount;
					// Domains with no parameters get a one-line notice and are skipped, so the
					// printer is called only for non-empty sets.
					if (paramCount == 0)
					{
						Console.WriteLine("No parameters at " + decoratedString + ".");
						continue;
					}

					Console.WriteLine("Parameters at {0} ({1} in total):", decoratedString, paramCount);
					parametersPrinter.Print(domain.PublishViewAndPublishLine, verboseInfoReq);
				}
			}
		}

		private Domain[] GetDomains(Domain domain, int? recursionDepth, NetworkStatus? onlyWithNetStatus)
		{
			PriroraAssert.Assert(domain != null);

			// The domain itself must match the status filter before any nested search. If it does
			// not match, its nested domains are never examined, even those that would match.
			if ((onlyWithNetStatus != null) && (domain.NetStatus != onlyWithNetStatus))
			{
				return new Domain[] { };
			}

			if (recursionDepth == null)
			{
				return new[] { domain };
			}

			// For example, with depth 2 this asks the table for domains nested within the domain's
			// address up to two levels and then applies the status filter to each one.
			Domain[] filteredList = _solraLor.Table.AllDomains.NestedWithin(domain.Address, (int)recursionDepth).Where(d => (onlyWithNetStatus == null) || (d.NetStatus == (NetworkStatus)onlyWithNetStatus)).ToArray();

			if (filteredList.Length == 0)
			{
				Console.WriteLine("No domains within {0} (recursion depth {1}).", domain.ToDecoratedString(_solraLor, DecoratedStringFlags.SingleLine), recursionDepth);
			}
			else
			{
				Console.WriteLine("Got {0} domains.", filteredList.Length);
			}

			return filteredList;
		}

		private static void SetName(Domain domain, string name)
		{
			PriroraAssert.Assert(domain != null);
			PriroraAssert.Assert(name != null);

			domain.Name = name;
			// The name is read back after assignment, so success is judged by what the domain
			// reports, and the printed name is that read-back value.
			string success = domain.Name;
			Console.WriteLine((success == name) ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, success);
		}
	}
}
