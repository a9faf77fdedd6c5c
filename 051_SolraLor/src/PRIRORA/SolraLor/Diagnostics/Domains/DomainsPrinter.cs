/*
 * Turns a sequence of domains into a text table and writes it to the console. The constructor
 * builds one tabulator from column definitions and keeps it. Each Print call hands the domains and
 * the verbose flag to that tabulator and prints what it returns. Column selectors read properties
 * of each domain, helper methods format a few cells, and a captured lookup turns addresses into
 * registered domains.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace PRIRORA.SolraLor.Diagnostics.Domains
{
	/// <summary>
	/// Tabulates and prints lists of domains.
	/// </summary>
	public sealed class DomainsPrinter
	{
		/// <summary>
		/// Built once in the constructor and reused by every Print call, so the column definitions
		/// stay fixed for the printer's lifetime.
		/// </summary>
		private readonly Tabulator<Domain> tabulator;

		/// <summary>
		/// Creates a new <see cref="DomainsPrinter"/>.
		/// </summary>
		/// <param name="netManager">The network manager associated with these domains.</param>
		public DomainsPrinter(NetManager netManager)
		{
			tabulator = BuildTabulator(netManager);
		}

		/// <summary>
		/// Gives the parameter count for the params column, or null when the count is zero: a
		/// domain with 3 parameters yields 3, one with 0 yields no value.
		/// </summary>
		private static object GetParameterCount(Domain domain)
		{
            var paramCount = domain.ParameterCount;

			return paramCount == 0 ? (object) null : paramCount;
		}

		private static object FormatSubDomains(IHasSubDomains domain)
		{
			// Count() walks the sub-domain sequence on each call; four sub-domains with an
			// arrangement value A render as "4 A".
			return string.Format("{0} {1}", domain.SubDomains.Count(), domain.ArrangementOfSubDomains);
		}

		private static object FormatSummingCount(ISumsSignals sumsSignals)
		{
			var sigSum = sumsSignals.SummingCount;

			// uint.MaxValue is printed as the text "oo" rather than 4294967295; every other count
			// is boxed and returned unchanged.
			return sigSum == uint.MaxValue ? "oo" : (object) sigSum;
		}

		/// <summary>
		/// Builds a <see cref="Tabulator"/> for a certain <see cref="Domain"/>s.
		/// </summary>
		/// <param name="netManager">The network manager associated with the domains.</param>
		/// <returns></returns>
		public static Tabulator<Domain> BuildTabulator(NetManager netManager)
		{
			// The delegate captures netManager, so each lookup runs against its domain registry
			// when a cell is built, not when the tabulator is built; it backs the name, alias and
			// aliasing columns.
			Func<Address, object> resolveDel = delegate(Address address)
			{
				// A fully masked address returns null without any lookup.
				if (address.IsFullyMasked)
				{
					return null;
				}

				return netManager.Domains.Lookup(address);
			};

			// Two column arrays are passed, the first holding name and address and the second the
			// rest; the Build<T> columns take selectors typed to IHasSubDomains, Host, IGroupable,
			// ISumsSignals or ICarriesSignals rather than Domain.
			return new Tabulator<Domain> (new ColumnDefinition<Domain>[]
										  {
											  new ColumnDefinition<Domain> ("name",
											                                new ColumnDefinition<Domain>.SelectValue(host => resolveDel(host.Address))),
											  new ColumnDefinition<Domain> ("address",
											                                new ColumnDefinition<Domain>.SelectValue(host => host.Address))
										  },
										  new ColumnDefinition<Domain>[]
										  {
											  new ColumnDefinition<Domain> ("status",
											                                new ColumnDefinition<Domain>.SelectValue(host => host.NetStatus)),
											  ColumnDefinition<Domain>.Build<IHasSubDomains>(
												  "sub",
												  FormatSubDomains),
											  new ColumnDefinition<Domain> ("layers",
											                                new ColumnDefinition<Domain>.SelectValue(host => host.Layers)),
											  new ColumnDefinition<Domain> ("tags",
											                                new ColumnDefinition<Domain>.SelectValue(host => host.TagsString)),
											  new ColumnDefinition<Domain> ("params",
											                                new ColumnDefinition<Domain>.SelectValue(GetParameterCount)),
											  ColumnDefinition<Domain>.Build<Host>(
												  "dev.ID",
												  host => host.DeviceID),
											  ColumnDefinition<Domain>.Build<Host>(
												  "class",
												  host => host.Classification),
											  ColumnDefinition<Domain>.Build<IGroupable>(
												  "group",
												  groupable => groupable.GroupingID),
											  ColumnDefinition<Domain>.Build<ISumsSignals>(
												  "sum",
												  FormatSummingCount),
											  ColumnDefinition<Domain>.Build<ICarriesSignals>(
												  "signal",
												  carriesSignals => carriesSignals.CarriedSignals),
											  ColumnDefinition<Domain>.Build<Host>(
												  "s/r",
												  host => host.AudioSampleRate),
											  new ColumnDefinition<Domain> ("alias",
											                                new ColumnDefinition<Domain>.SelectValue(host => resolveDel(host.AliasedBy))),
											  new ColumnDefinition<Domain> ("aliasing",
											                                new ColumnDefinition<Domain>.SelectValue(host => resolveDel(host.Aliasing))),
											  new ColumnDefinition<Domain> ("connected",
											                                new ColumnDefinition<Domain>.SelectValue(host => host.IsConnected))
										  });
		}

		/// <summary>
		/// Prints domains to the <see cref="Console"/>.
		/// </summary>
		/// <param name="domains">The domains to print.</param>
		/// <param name="verbose">True for more detail.</param>
		public void Print(IEnumerable<Domain> domains, bool verbose)
		{
			Console.WriteLine (tabulator.Tabulate (domains, verbose));
		}
	}
}
