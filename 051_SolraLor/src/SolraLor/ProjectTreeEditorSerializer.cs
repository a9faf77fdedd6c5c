/*
 * Keeps a one-to-one pairing of addresses in two dictionaries: forward maps source to target and
 * reverse maps target to source. Map and RemoveMapping always update the two together. Map accepts
 * a pair only when both addresses resolve to a domain and neither already appears in any pair as
 * source or target. Each accepted pair raises Mapped, and each removal whose two domains still
 * resolve raises Unmapped, with the resolved domains as arguments. The class takes no locks
 * itself.
 */
using System ;
using System.Collections.Generic ;
using System.Diagnostics ;
using System.Linq ;
using PRIRORA.SolraLor ;
using PRIRORA.SolraLor.Domains ;
using PRIRORA.SolraLor.Parameters ;
using PRIRORA.Severity ;


namespace SolraLor
{

  internal sealed class ProjectTreeEditorSerializer
  {
     /// <summary>
     /// Invariant: forward[s] == t exactly when reverse[t] == s.
     /// </summary>
     private readonly Dictionary<Address,Address> forward ;
     private readonly Dictionary<Address,Address> reverse ;
     private readonly IContainsDomains domains ;


     public ProjectTreeEditorSerializer( IContainsDomains domains )
     {
        this.domains = domains ;
        this.forward = new Dictionary<Address,Address>() ;
        this.reverse = new Dictionary<Address,Address>() ;
     }

     /// <summary>
     /// Copies the pairs and reuses the other map's domain container.
     /// </summary>
     public ProjectTreeEditorSerializer ( ProjectTreeEditorSerializer other )
     {
        this.domains = other.domains ;
        this.forward = new Dictionary<Address,Address>(other.forward) ;
        this.reverse = new Dictionary<Address,Address>(other.reverse) ;
     }

     /// <summary>
     /// The pairs are copied as they are; they are not checked against the new domains.
     /// </summary>
     public ProjectTreeEditorSerializer ( IContainsDomains domains, ProjectTreeEditorSerializer other )
     {
        this.domains = domains ;
        this.forward = new Dictionary<Address, Address>(other.forward);
        this.reverse = new Dictionary<Address, Address>(other.reverse);
     }


     internal static readonly SeverityTraceSource Tracer = Domain.lastDataAndcontainerDisposed ;


     /// <summary>
     /// Returns a copy, so changes by the caller never alter the map.
     /// </summary>
     public Dictionary<Address,Address> Mappings
     {
        get
        {
           return new Dictionary<Address,Address> ( forward ) ;
         }
     }


     public bool Map ( Address source, Address target )
     {
        ProjectTreeEditorSerializer.Tracer.TraceEvent( TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target ) ;

        Domain domain1 = this.domains.Get (source) ;
        if( domain1 == null )
        {
           ProjectTreeEditorSerializer.Tracer.TraceEvent( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source ) ;
           return false ;
        }

        Domain domain2 = this.domains.Get(target);
        if( domain2 == null)
        {
           ProjectTreeEditorSerializer.Tracer.TraceEvent ( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target ) ;
           return false ;
        }

        // Checking both dictionaries keeps an address out of more than one pair. For example, with
        // A→B already present, Map(B, C) fails because B is in reverse.
        if( this.forward.ContainsKey(source) || reverse.ContainsKey(source) )
        {
           ProjectTreeEditorSerializer.Tracer.TraceEvent ( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source ) ;
           return false ;
        }

        if( this.forward.ContainsKey(target) || reverse.ContainsKey (target) )
        {
           ProjectTreeEditorSerializer.Tracer.TraceEvent ( TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", domain1, domain2, domain2 ) ;
           return false ;
        }

        ProjectTreeEditorSerializer.Tracer.TraceEvent ( TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", domain1, domain2 ) ;

        this.forward [source] = target ;
        reverse [target] = source ;

        // The event is raised after both dictionaries are updated, so handlers already see the new
        // pair.
        OnMapped ( new MappingEventArgs ( domain1, domain2 ) ) ;

        return true ;
     }


     /// <summary>
     /// ToList forces the query, so Map runs for every pair here, in the dictionary's enumeration
     /// order. Earlier successes can make later pairs fail.
     /// </summary>
     public List<Address> MapAll ( Dictionary<Address,Address> pairs )
     {
        return ( from pair in pairs
                 let mappedAddress = pair.Key
                 let reverseMappedAddress = pair.Value
                 where !Map ( mappedAddress, reverseMappedAddress )
                 select mappedAddress ).ToList () ;
      }


     /// <summary>
     /// An unmapped address resolves to its own domain.
     /// </summary>
     public Domain GetMapped ( Address address )
     {
        if( !forward.ContainsKey(address) ) return domains.Get(address);
        return domains.Get(forward[address]) ;
     }


     public Domain GetReverseMapped ( Address address )
     {
        if(!reverse.ContainsKey(address)) return domains.Get(address) ;
        return domains.Get(reverse[address]) ;
     }


     /// <summary>
     /// Handles the address as either a source or a target, and returns false when it is in neither
     /// dictionary.
     /// </summary>
     public bool Unmap ( Address address )
     {
        bool foundAny = false ;
        Address target ;
        if(forward.TryGetValue(address,out target ))
        {
           RemoveMapping ( address, target ) ;
           foundAny = true ;
        }
        Address source ;
        if(reverse.TryGetValue(address,out source))
        {
           RemoveMapping ( source, address ) ;
           foundAny = true ;
        }
        return foundAny ;
     }


     /// <summary>
     /// Like Mappings, this returns an independent copy of the forward direction.
     /// </summary>
     internal Dictionary<Address, Address> GetPairs ()
     {
        return forward.ToDictionary ( pair => pair.Key, pair => pair.Value ) ;
     }


     private void RemoveMapping ( Address source, Address target)
     {
        ProjectTreeEditorSerializer.Tracer.TraceEvent( TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target ) ;

        // The pair is removed before the domains are resolved; if either no longer resolves,
        // removal happens with no Unmapped event.
        this.forward.Remove ( source ) ;
        reverse.Remove(target);

        Domain domain1;
        domain1 = domains.Get(source);
        Domain domain2;
        domain2 = domains.Get(target) ;

        if( domain1 != null && domain2 != null ) OnUnmapped ( new MappingEventArgs(domain1,domain2));
     }


     public event EventHandler<MappingEventArgs> Mapped ;
     private void OnMapped ( MappingEventArgs e)
     {
        EventHandler<MappingEventArgs> handler ;
        // The local copy keeps a concurrent unsubscribe from leaving a null delegate between the
        // check and the call.
        handler = Mapped ;
        if(handler != null) handler(this, e);
     }


     public event EventHandler<MappingEventArgs> Unmapped ;
     private void OnUnmapped ( MappingEventArgs e)
     {
        EventHandler<MappingEventArgs> handler ;
        handler = this.Unmapped;
        if(handler != null) handler(this, e);
     }
  }

}
