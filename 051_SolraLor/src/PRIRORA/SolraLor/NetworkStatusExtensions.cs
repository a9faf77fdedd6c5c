/*
 * Coalesce reduces many statuses to one, with Unknown outranking Offline and Offline outranking
 * Online. For example, {Online, Offline, Online} gives Offline, and any Unknown gives Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor
{
	public static class NetworkStatusExtensions
	{
		/// <summary>
		/// An empty sequence throws ArgumentException. When neither Unknown nor Offline is present,
		/// the result is Online, whatever other values appear.
		/// </summary>
		public static NetworkStatus Coalesce( this IEnumerable<NetworkStatus> statuses )
		{
			NetworkStatus[] distinctStatuses = statuses.Distinct().ToArray();
			if ( distinctStatuses.Length == 0 )
			{
				throw new ArgumentException( "Collection of network statuses must not be empty.", "statuses" );
			}
			if ( distinctStatuses.Any( status => status == NetworkStatus.Unknown ) )
			{
				return NetworkStatus.Unknown;
			}
			if ( distinctStatuses.Any( status => status == NetworkStatus.Offline ) )
			{
				return NetworkStatus.Offline;
			}

			return NetworkStatus.Online;
		}
	}
}
