/*
 * Records affinity pairs between addresses in its own ProjectTreeEditorSerializer map, guarded by
 * a ReaderWriterLockSlim supplied by the caller. It republishes the map's Mapped and Unmapped
 * notifications as RegisteredAffinity and DeregisteredAffinity, with this object as the sender.
 * Register and Deregister take the write lock and call the Unlocked variants, which a caller
 * already holding the lock can call directly. Lookup checks both directions, so either end of a
 * pair finds the other. Subscribers are stored in delegate fields that the event accessors update
 * with a compare-and-swap loop rather than a lock.
 */
using System;
using System.Collections.Generic ;
using System.Threading ;
using PRIRORA.CmdInterp ;
using PRIRORA.SolraLor ;
using PRIRORA.SolraLor.Domains ;
using PRIRORA.SolraLor.Parameters ;


namespace SolraLor
{

  internal sealed class MethodInvokerEditorSerializer : IRegistersAffinities
  {
     private readonly ProjectTreeEditorSerializer map ;
     private readonly ReaderWriterLockSlim syncLock ;
     /// <summary>
     /// A null field means there are no subscribers.
     /// </summary>
     private EventHandler<MappingEventArgs> registeredAffinity ;
     private EventHandler<MappingEventArgs> deregisteredAffinity ;


     public MethodInvokerEditorSerializer ( IContainsDomains domains, ReaderWriterLockSlim syncLock )
        : this ( new ProjectTreeEditorSerializer(domains), syncLock )
     {
     }


     /// <summary>
     /// Copies the source's current pairs into a fresh map bound to the given domains; no events
     /// are raised for the copied pairs.
     /// </summary>
     public MethodInvokerEditorSerializer ( IContainsDomains domains, ReaderWriterLockSlim syncLock, MethodInvokerEditorSerializer source )
        : this( new ProjectTreeEditorSerializer(domains,source.map), syncLock )
     {
     }


     private MethodInvokerEditorSerializer ( ProjectTreeEditorSerializer map, ReaderWriterLockSlim syncLock )
     {
        this.syncLock = syncLock ;
        this.map = map ;
        this.map.Mapped += HandleMapped ;
        this.map.Unmapped += HandleUnmapped ;
     }


     /// <summary>
     /// Returns false if either address has no domain or either is already part of any pair. On
     /// success, RegisteredAffinity handlers run while the write lock is still held.
     /// </summary>
     bool IRegistersAffinities.Register ( Address address, Address target )
     {
        this.syncLock.EnterWriteLock () ;
        try
        {
           return RegisterUnlocked ( address, target ) ;
         }
        finally
        {
           this.syncLock.ExitWriteLock () ;
         }
      }

     internal bool RegisterUnlocked ( Address address, Address target )
     {
        return this.map.Map ( address, target ) ;
       }

     bool IRegistersAffinities.Deregister ( Address address )
     {
        this .syncLock.EnterWriteLock () ;
        try
        {
           return DeregisterUnlocked (address) ;
         }
        finally
        {
           this.syncLock.ExitWriteLock () ;
         }
      }

     /// <summary>
     /// Removes the pair containing the address at either end; DeregisteredAffinity fires only if
     /// both domains still resolve.
     /// </summary>
     internal bool DeregisterUnlocked ( Address address )
     {
        return this.map.Unmap ( address ) ;
     }


     /// <summary>
     /// Checks the forward map first, then the reverse one. Each result counts only if its Address
     /// differs from the query, which filters out the fallback where an unmapped address returns
     /// its own domain. With A→B, Lookup(A) gets B from the forward map. Lookup(B) gets B itself
     /// from the forward step, skips it, then gets A from the reverse map. An unpaired address
     /// yields null.
     /// </summary>
     public Domain Lookup ( Address address )
     {
        this.syncLock.EnterReadLock () ;
        try
        {
           Domain pair ;
           pair = map.GetMapped ( address ) ;
           if( pair != null && pair.Address != address ) return pair ;

           pair = map.GetReverseMapped ( address );
           if( pair != null && pair.Address != address ) return pair ;

           return null ;
        }
        finally
        {
           syncLock.ExitReadLock();
        }
     }


     /// <summary>
     /// Reads the map under syncLock, so Register or Deregister cannot change it meanwhile.
     /// </summary>
     public Dictionary<Address, Address> GetRegisteredPairs ()
     {
        this.syncLock.EnterReadLock () ;
        try
        {
           // GetPairs builds a new dictionary, so the caller can use it after the lock is
           // released.
           return map.GetPairs () ;
        }
        finally
        {
           syncLock.ExitReadLock();
        }
     }


     public event EventHandler<MappingEventArgs> RegisteredAffinity
     {
        add
        {
           EventHandler<MappingEventArgs> prevHandler ;
           // Starts from the current list, builds the combined delegate, and stores it only if the
           // field is still unchanged. Otherwise it retries with the value another thread stored,
           // so no concurrent subscription is lost.
           EventHandler<MappingEventArgs> currHandler = registeredAffinity ;
           do
           {
              prevHandler = currHandler;
              EventHandler<MappingEventArgs> newHandler = (EventHandler<MappingEventArgs>)Delegate.Combine(prevHandler, value);
              currHandler = Interlocked.CompareExchange(ref registeredAffinity, newHandler, prevHandler);
           } while ( currHandler != prevHandler );
        }

        remove
        {
           EventHandler<MappingEventArgs> prevHandler ;
           EventHandler<MappingEventArgs> currHandler = registeredAffinity ;
           do
           {
              prevHandler = currHandler ;
              // Delegate.Remove yields null when the last handler goes, which returns the field to
              // its no-subscriber state.
              EventHandler<MappingEventArgs> newHandler = (EventHandler<MappingEventArgs>)Delegate.Remove(prevHandler, value);
              currHandler = Interlocked.CompareExchange(ref registeredAffinity, newHandler, prevHandler);
           } while ( currHandler != prevHandler );
        }
     }


     private void  OnRegisteredAffinity ( MappingEventArgs e )
     {
        EventHandler<MappingEventArgs> handler ;
        // Reading into a local means a concurrent removal that sets the field to null between the
        // check and the call cannot cause a null invocation.
        handler = registeredAffinity;
        if( handler != null ) handler ( this, e );
     }


     public event EventHandler<MappingEventArgs> DeregisteredAffinity
     {
        add
        {
           EventHandler<MappingEventArgs> prevHandler ;
           EventHandler<MappingEventArgs> currHandler = deregisteredAffinity ;
           do
           {
              prevHandler = currHandler ;
              EventHandler<MappingEventArgs> newHandler = (EventHandler<MappingEventArgs>)Delegate.Combine(prevHandler, value);
              currHandler = Interlocked.CompareExchange(ref deregisteredAffinity, newHandler, prevHandler);
           } while ( currHandler != prevHandler );
        }

        remove
        {
           EventHandler<MappingEventArgs> prevHandler ;
           EventHandler<MappingEventArgs> currHandler = deregisteredAffinity ;
           do {
              prevHandler = currHandler ;
              EventHandler<MappingEventArgs> newHandler = (EventHandler<MappingEventArgs>)Delegate.Remove(prevHandler, value);
              currHandler = Interlocked.CompareExchange(ref deregisteredAffinity, newHandler, prevHandler);
           } while ( currHandler != prevHandler );
        }
     }


     private void OnDeregisteredAffinity ( MappingEventArgs e )
     {
        EventHandler<MappingEventArgs> handler ;
        handler = deregisteredAffinity;
        if( handler != null ) handler ( this, e );
     }


     /// <summary>
     /// Re-raises with this object as the sender, so subscribers never see the inner map.
     /// </summary>
     private void HandleMapped ( object sender, MappingEventArgs e )
     {
        OnRegisteredAffinity ( e );
     }


     private void HandleUnmapped ( object sender, MappingEventArgs e )
     {
        OnDeregisteredAffinity( e );
     }

  }

}
