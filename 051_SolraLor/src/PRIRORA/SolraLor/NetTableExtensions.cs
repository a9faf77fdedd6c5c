/*
 * Query helpers over NetTable. GetGroupables picks hosts that implement IGroupable with a set
 * grouping ID. GetSubDomains and GetNestedDomains both call NetTable.GetDomains, differing only in
 * the getter they pass in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace PRIRORA.SolraLor
{
	static class NetTableExtensions
	{
		public static IEnumerable<IGroupable> GetGroupables( this NetTable netTable )
		{
			try
			{
				// Where is deferred, so the catch blocks cover only fetching Hosts and building
				// the query. The predicate runs later, when the caller enumerates.
				return netTable.Hosts.OfType<IGroupable>().Where( p => p.GroupingID != null && p.GroupingID.IsSet );
			}
			catch ( ArgumentNullException )
			{
				PriroraAssert.Assert( false );
				return null;
			}
			catch ( NullReferenceException )
			{
				PriroraAssert.Assert( false );
				return null;
			}
		}
		
		/// <summary>
		/// Direct children of the container at address. GetNestedDomains below returns all
		/// descendants instead. Both return null when address is not a container.
		/// </summary>
		public static Domain[] GetSubDomains( this NetTable netTable, Address address, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None, Signals watchedSignals = Signals.None )
		{
			return netTable.GetDomains( address, d => d.SubDomains, ioStyle, watchedSignals );
		}
		
		
		public static Domain[] GetNestedDomains( this NetTable netTable, Address address, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None, Signals watchedSignals = Signals.None )
		{
			return netTable.GetDomains( address, d => d.GetNestedDomains(), ioStyle, watchedSignals );
		}
	}
}
