/*
 * Keeps address redirections in its own ProjectTreeEditorSerializer map and guards it with a
 * ReaderWriterLockSlim passed in by the caller. Adding and removing redirections takes the write
 * lock, and lookups take the read lock. The constructor subscribes to the map's Mapped and
 * Unmapped events. Each accepted mapping then copies the source domain's resolved parameters onto
 * the target domain, and each removal clears the target's parameters. The Unlocked variants do the
 * same map work without touching the lock, so locking is left to the caller.
 */
using System.Collections.Generic ;
using System.Diagnostics ;
using System.Linq ;
using System.Threading ;
using PRIRORA.CmdInterp ;
using PRIRORA.SolraLor ;
using PRIRORA.SolraLor.Domains ;
using PRIRORA.SolraLor.Parameters ;
using PRIRORA.Severity ;


namespace SolraLor
{
  internal sealed class ConfigContextEditorSerializer : IRedirectsDomains
  {
     /// <summary>
     /// Each instance owns its map; the copying constructor seeds a new map from the source's
     /// pairs, so later changes here never reach the source.
     /// </summary>
     private readonly ProjectTreeEditorSerializer map ;
     private readonly ReaderWriterLockSlim syncLock ;


     internal static readonly SeverityTraceSource Tracer = Domain.lastDataAndcontainerDisposed ;


     public ConfigContextEditorSerializer ( IContainsDomains domains, ReaderWriterLockSlim syncLock )
        : this ( new ProjectTreeEditorSerializer ( domains ), syncLock )
     {
     }


     /// <summary>
     /// The source's pairs are copied into the new map without raising Mapped, so parameters are
     /// not reconfigured for them.
     /// </summary>
     public ConfigContextEditorSerializer ( IContainsDomains domains, ReaderWriterLockSlim syncLock,
        ConfigContextEditorSerializer source ) : this ( new ProjectTreeEditorSerializer ( domains, source.map ),
        syncLock )
     {
     }



     private ConfigContextEditorSerializer ( ProjectTreeEditorSerializer map, ReaderWriterLockSlim syncLock )
     {
        this.syncLock = syncLock ;
        this.map = map ;
        // Subscribing here ties parameter configuration to every later Map and Unmap call on this
        // map.
        this.map.Mapped += HandleMapped ;
        this.map.Unmapped += HandleUnmapped ;
     }


     /// <summary>
     /// Tries each pair through Map and returns the keys it rejected; accepted pairs stay even when
     /// others fail. For example, if A→B is tried before C→A, A→B succeeds and C→A fails because A
     /// is already mapped, giving [C]. Mapped handlers run while the write lock is held.
     /// </summary>
     List<Address> IRedirectsDomains.StartRedirection ( Dictionary<Address, Address> pairs )
     {
        syncLock.EnterWriteLock ();
        try
        {
           return map.MapAll ( pairs );
         }
        finally
        {
           syncLock.ExitWriteLock ();
         }
      }
      
      
      /// <summary>
      /// The same as StartRedirection but without the lock, for callers already inside it.
      /// </summary>
      internal List<Address> StartRedirectionUnlocked ( Dictionary<Address, Address> pairs )
      {
         return map.MapAll ( pairs ) ;
      }


      /// <summary>
      /// Unmap removes the pair whether the address is its source or its target.
      /// </summary>
      bool IRedirectsDomains.StopRedirection ( Address address )
      {
         syncLock.EnterWriteLock () ;
         try
         {
            return map.Unmap ( address ) ;
          }
         finally
         {
            syncLock.ExitWriteLock () ;
          }
      }


      internal bool StopRedirectionUnlocked ( Address address )
      {
         return map.Unmap ( address ) ;
      }


      /// <summary>
      /// Returns the target's domain for a mapped source; otherwise it returns the domain at the
      /// address itself.
      /// </summary>
      public Domain GetRedirectedDomain ( Address address )
      {
         syncLock.EnterReadLock () ;
         try
         {
            return map.GetMapped ( address ) ;
          }
         finally
         {
            syncLock.ExitReadLock () ;
          }
      }


      /// <summary>
      /// The read lock is held across the whole enumeration, so all results come from one state of
      /// the map, in the order of the input addresses.
      /// </summary>
      public Domain[] GetRedirectedDomains ( IEnumerable<Address> addresses )
      {
         syncLock.EnterReadLock () ;
         try
         {
            return addresses.Select ( this.map.GetMapped ).ToArray<Domain>() ;
          }
         finally
         {
            syncLock.ExitReadLock () ;
          }
      }


      /// <summary>
      /// Works in the reverse direction: a target address yields its source's domain, and any other
      /// address yields its own domain.
      /// </summary>
      public Domain GetOriginalDomain ( Address address )
      {
         syncLock.EnterReadLock () ;
         try
         {
            return map.GetReverseMapped ( address ) ;
          }
         finally
         {
            syncLock.ExitReadLock () ;
          }
      }


      public Domain[] GetOriginalDomains ( IEnumerable<Address> addresses )
      {
         syncLock.EnterReadLock () ;
         try
         {
            return addresses.Select ( this.map.GetReverseMapped ).ToArray<Domain>() ;
          }
         finally
         {
            syncLock.ExitReadLock () ;
          }
      }


      private static void ConfigureRedirection ( Domain source, Domain target )
      {
         ConfigContextEditorSerializer.Tracer.TraceEvent ( TraceEventType.Verbose, 0,
            "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target ) ;
         // When this is null, the target's parameters are left unchanged.
         Parameter[] resolveParameters = source.ResolvePaneAndReplaceBuilder;
         if(resolveParameters != null)
         {
            target.AssociateParameters(resolveParameters);
            return;
         }
      }


      private static void DeconfigureRedirection ( Domain domain )
      {
         ConfigContextEditorSerializer.Tracer.TraceEvent ( TraceEventType.Verbose, 0,
            "Deconfiguring redirection of parameters of \"{0}\" ", domain ) ;
         // Clears every parameter of the domain, not only those copied from a source.
         domain.ClearParameters () ;
      }


      private void HandleMapped ( object sender, MappingEventArgs e )
      {
         Domain second = e.Second;
         Domain first = e.First;
         // First holds the source domain and Second the target, as Map builds them, so parameters
         // flow from source to target.
         ConfigContextEditorSerializer.ConfigureRedirection( first, second );
      }


      private void HandleUnmapped( object sender, MappingEventArgs e)
      {
         // Only the target side is cleared; the source keeps its parameters.
         DeconfigureRedirection(e.Second);
      }
   }

}
