/*
 * Keeps a one-to-one pairing of domain addresses, checked against a domain container. A forward
 * dictionary runs from source to target and a reverse one from target to source. Map accepts a
 * pair only when both addresses resolve and neither already takes part in any pairing, then raises
 * Mapped. Unmap removes a pairing found from either end and raises Unmapped. Lookups return the
 * paired domain, or the address's own domain when it is not paired.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
	internal sealed class DomainMapping
	{
		public DomainMapping( IContainsDomains domains )
		{
			this.domains	= domains;
			forwardMap	= new Dictionary<Address,Address>();
			reverseMap	= new Dictionary<Address,Address>();
		}

		/// <summary>
		/// Copies the pairings but not the event subscribers, since a new instance starts with
		/// empty events.
		/// </summary>
		public DomainMapping( DomainMapping other )
		{
			domains		= other.domains;
			forwardMap	= new Dictionary<Address,Address>( other.forwardMap );
			reverseMap	= new Dictionary<Address,Address>( other.reverseMap );
		}

		public DomainMapping( IContainsDomains domains, DomainMapping other )
		{
			this.domains	= domains;
			forwardMap	= new Dictionary<Address,Address>( other.forwardMap );
			reverseMap	= new Dictionary<Address,Address>( other.reverseMap );
		}

		////////////////////////////

		internal static readonly SeverityTraceSource trace = Domain.nextManager;

		/// <summary>
		/// Returns a copy, so callers cannot change the stored pairings through it.
		/// </summary>
		public Dictionary<Address,Address> Mappings => new Dictionary<Address,Address>( forwardMap );

		//////////////////////////

		public bool Map( Address fromAddress, Address toAddress ) {
			trace.TraceEvent( TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", fromAddress, toAddress );

			var from	= domains.Get( fromAddress );
			if( from == null ) {
				trace.TraceEvent( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", fromAddress, toAddress, fromAddress );
				return false;
			}

			var to		= domains.Get( toAddress );
			if( to == null ) {
				trace.TraceEvent( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", fromAddress, toAddress, toAddress );
				return false;
			}

			// Both addresses are checked against both dictionaries, so every address is in at most
			// one pairing, which lets Unmap find the partner from either side.
			if( forwardMap.ContainsKey(fromAddress)
			||  reverseMap.ContainsKey(fromAddress) ) {
				trace.TraceEvent( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", fromAddress, toAddress, fromAddress );
				return false;
			}

			if( forwardMap.ContainsKey(toAddress)
			||  reverseMap.ContainsKey(toAddress) ) {
				trace.TraceEvent( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", from, to, to );
				return false;
			}

			trace.TraceEvent( TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", from, to );

			// Both dictionaries are written together so the reverse entry always mirrors the
			// forward one.
			forwardMap[fromAddress]	= toAddress;
			reverseMap[toAddress]	= fromAddress;

			OnMapped( new MappingEventArgs(from, to) );

			return true;
		}

		//////////////////////////

		public List<Address> MapAll( Dictionary<Address,Address> mappings )
		=> ( from pair in mappings
			 let fromAddress = pair.Key
			 let toAddress = pair.Value
			 where !Map( fromAddress, toAddress )
			 select fromAddress ).ToList();

		/// <summary>
		/// For an unpaired address this is the address's own domain, which is null when the
		/// container does not know it.
		/// </summary>
		public Domain GetMappedDomain( Address address )
		{
			return forwardMap.ContainsKey( address ) ?
									domains.Get( forwardMap[address] ) :
									domains.Get( address );
		}

		public Domain GetOriginalDomain( Address address )
		{
			return reverseMap.ContainsKey( address ) ?
									domains.Get( reverseMap[address] ) :
									domains.Get( address );
		}

		/// <summary>
		/// Both lookups run so either end of a pairing can be given: with A mapped to B, Unmap(A)
		/// and Unmap(B) both remove the same pairing.
		/// </summary>
		public bool Unmap( Address address )
		{
			bool	removed	= false;

			if( forwardMap.TryGetValue(address, out var to) )
			{
				RemoveMapping( address, to );
				removed	= true;
			}

			if( reverseMap.TryGetValue(address, out var from) )
			{
				RemoveMapping( from, address );
				removed	= true;
			}

			return removed;
		}

		internal Dictionary<Address,Address> CopyMappings()
		=> forwardMap.ToDictionary( pair => pair.Key, pair => pair.Value );

		/// <summary>
		/// Entries are removed first. Unmapped is raised only when both domains still resolve, so a
		/// pairing whose domain can no longer be found is dropped without an event.
		/// </summary>
		private void RemoveMapping( Address from, Address to )
		{
			trace.TraceEvent( TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", from, to );

			forwardMap.Remove( from );
			reverseMap.Remove( to );

			var	domainFrom	= domains.Get( from );
			var	domainTo	= domains.Get( to );

			if( domainFrom != null
			&&  domainTo   != null )
			{
				OnUnmapped( new MappingEventArgs(domainFrom, domainTo) );
			}
		}

		////////////////////////////

		public event EventHandler<MappingEventArgs>		Mapped;

		private void OnMapped( MappingEventArgs args )
		{
			Mapped?.Invoke( this, args );
		}

		public event EventHandler<MappingEventArgs>		Unmapped;

		private void OnUnmapped( MappingEventArgs args )
		{
			Unmapped?.Invoke( this, args );
		}

		////////////////////////////

		private readonly Dictionary<Address,Address>	forwardMap;
		private readonly Dictionary<Address,Address>	reverseMap;
		private readonly IContainsDomains				domains;
	}
}
