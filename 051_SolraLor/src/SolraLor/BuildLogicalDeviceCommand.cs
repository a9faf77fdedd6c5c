using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Commands for interacting with logical devices.
	/// </summary>
	internal sealed class BuildLogicalDeviceCommand
	{
		private const string NameArgument = "name";
		private const string DomainNamesArgument = "domainNames";

		/// <summary>
		/// <see cref="LogicalDevice" />s registry to interact with.
		/// </summary>
		private readonly PRIRORA.SolraLor.Logicals.LogicalDevicesRegistry _logicalDevicesRegistry;

		/// <summary>
		/// <see cref="Domain" /> instances cache to resolve domain names from.
		/// </summary>
		private readonly DomainsManager _domainsManager;

		internal BuildLogicalDeviceCommand( LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager )
		{
			_logicalDevicesRegistry = logicalDevicesRegistry;
			_domainsManager = domainsManager;
		}

		/// <summary>
		/// Command to build a logical device.
		/// </summary>
		public CmdBase Command
		{
			get { return new Cmd( "BUILD", "Builds a logical device as specified.", Build, new MandatoryArgument( NameArgument, "Name of the new logical device." ), new MandatoryArgument( DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated." ) ); }
		}

		private void Build( UserArgumentValues args )
		{
			try {
				string name;
				if( !args.GetValueForArgument( NameArgument, out name ) ) return;
				string domainNames;
				if( !args.GetValueForArgument( DomainNamesArgument, out domainNames ) ) return;
				// Domains that do not carry signals are dropped, and the rest are grouped by their
				// carried signals, so each group becomes one set. For example, five domains in two
				// signal groups of 3 and 2 give two sets with indices 0-2 and 0-1.
				OrderedAddressSet[] sets = (
				// Resolve the domain names to actual instances
				from domain in PartitionHelperDatabaseEditor.RegisterTreeNode( domainNames, _domainsManager, default( PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ) )
				// For equality-grouping, they must have signals
				where domain is ICarriesSignals
				group domain by ( (ICarriesSignals)domain ).CarriedSignals into signalGroup
				// Number the domains within each group
				let indexed = signalGroup.Select( ( member, index ) => new MemoryOptionsDatabaseEditor<Domain, ushort>( member, (ushort)index ) )
				// Make a map of them
				let map = indexed.ToDictionary( entry => entry.index, entry => entry.domain )
				// Make them into an ordered set for use in a caching structure
				select new OrderedAddressSet ( map )
				// Convert to an array for better iteration
				).ToArray();

				// An empty result can mean no name resolved or none carried signals. Either way no
				// device is built.
				if( sets.Length == 0 ) {
					Console.WriteLine( "No suitable domains resolved from " + domainNames + "." );
					return;
				}
				LogicalDevice device = new LogicalDevice ( name, sets );
				// A null result from registration is reported as failure, so a rejected device is
				// not reported as registered.
				if( _logicalDevicesRegistry.RegisterLogicalDevice( device ) != null ) Console.WriteLine( "Registered new logical device " + name + "." );
				else Console.WriteLine( "Failed to register new logical device " + name + "." );
			} catch( Exception ex ) {
				Console.WriteLine( "Error running command: " + ex.Message );
			}
		}
	}
}
