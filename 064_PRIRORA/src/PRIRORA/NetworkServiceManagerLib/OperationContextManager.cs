/*
 * Tracks WCF OperationContexts by a caller-chosen key, so callback channels can still be reached
 * after the call that stored them has returned. StoreOperationContext replaces any entry for the
 * key and subscribes to the callback channel's Closed and Faulted events. When either event fires,
 * the whole dictionary is scanned for contexts whose channel is Closed or Faulted. Those entries
 * are removed with their handlers detached, and OperationContextRemoved is raised for each key
 * after the lock is released. All dictionary access goes through one lock, and readers get single
 * entries or a copied dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.Severity;
using OperationContext = System.ServiceModel.OperationContext;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// Maintains a dictionary of currently live OperationContexts primarily for the use
    /// of services which need to callback clients with asynchronous events (which occur
    /// outside of the OperationContext scope).
    /// 
    /// A client provides some key (e.g. desk) which is used to look up the OperationContext.
    /// 
    /// Concurrency
    /// ===========
    /// This class is thread safe. 
    /// It is envisaged that usage contexts will be slanted towards reads. This is based
    /// on the fact that OperationContexts are stored when a new client arrives or a
    /// broker restarts, which represents a very small proportion of time in such a busy
    /// system. They are read time and time again to provide asynchronous callbacks when
    /// some API functions are called. Update, add and remove methods are used infrequently.
    /// 
    ///</summary>
    public class OperationContextManager
    {
        public OperationContextManager()
        {
        }

        /// <summary>
        /// Static in the non-generic base, so every generic instantiation logs under this one
        /// source name, at Warning level and above.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(OperationContextManager), SourceLevels.Warning);
    }

    public class OperationContextManager<TKey, TInterface> : OperationContextManager
    {
        public OperationContextManager()
        {
        }

        /// <summary>
        /// Raised only for entries removed by the Closed/Faulted scan, not for explicit
        /// RemoveOperationContext calls or replacements in StoreOperationContext.
        /// </summary>
        public event EventHandler<OperationContextRemovedEventArgs> OperationContextRemoved;
        
        public class OperationContextRemovedEventArgs : EventArgs
        {
            public TKey Key { get; set; }
        } 

        public void StoreCurrentOperationContext(TKey key)
        {
            // Must run inside a service operation, because OperationContext.Current is null
            // outside one.
            StoreOperationContext(key, OperationContext.Current);
        }

        public void StoreOperationContext(TKey key, OperationContext operationContext)
        {
            lock (m_operationContextDictionary)
            {
                // Removing first detaches the handlers of any earlier context under the same key
                // and keeps Dictionary.Add from throwing on the duplicate. The lock is reentrant,
                // so the nested lock in RemoveOperationContext does not block.
                RemoveOperationContext(key);
                m_operationContextDictionary.Add(key, operationContext);

                // The callback proxy is cast to ICommunicationObject to watch its lifetime.
                // TInterface must therefore be the callback contract of the service that stored
                // the context.
                ICommunicationObject operationContextCommunicationObject = (ICommunicationObject)operationContext.GetCallbackChannel<TInterface>();
                operationContextCommunicationObject.Closed += OperationContext_Closed;
                operationContextCommunicationObject.Faulted += OperationContext_Faulted;
            }
        }

        public void RemoveOperationContext(TKey key)
        {
            lock (m_operationContextDictionary)
            {
                if (m_operationContextDictionary.ContainsKey(key))
                {
                    ICommunicationObject operationContextCommunicationObject = (ICommunicationObject)m_operationContextDictionary[key].GetCallbackChannel<TInterface>();

                    // Handlers are detached so that a later close of a removed channel no longer
                    // triggers a scan.
                    operationContextCommunicationObject.Closed -= OperationContext_Closed;
                    operationContextCommunicationObject.Faulted -= OperationContext_Faulted;

                    m_operationContextDictionary.Remove(key);
                }
            }
        }

        void RaiseOperationContextRemovedEvent(TKey key)
        {
            OperationContextRemoved?.Invoke(this, new OperationContextRemovedEventArgs() { Key = key });
        }

        void RemoveObsoleteOperationContexts()
        {
            List<TKey> removedKeyList;

            lock (m_operationContextDictionary)
            {
                // Checks the Channel.State of every stored context rather than the event's sender,
                // so one close or fault also clears any other contexts that have ended. ToList
                // collects the keys before removal changes the dictionary.
                removedKeyList = (from kvp in m_operationContextDictionary where kvp.Value.Channel.State == CommunicationState.Closed || kvp.Value.Channel.State == CommunicationState.Faulted select kvp.Key).ToList();

                foreach (var removedKey in removedKeyList)
                {
                    RemoveOperationContext(removedKey);
                }
            }

            // Events are raised after the lock is released, so subscribers do not block other
            // threads that store or look up contexts.
            foreach (var removedKey in removedKeyList)
            {
                RaiseOperationContextRemovedEvent(removedKey);
            }
        }

        /// <summary>
        /// The Closed and Faulted handlers both ignore the sender and trigger the same full scan.
        /// </summary>
        void OperationContext_Faulted(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "OnSubscriberFaulted called.");

            RemoveObsoleteOperationContexts();
        }

        void OperationContext_Closed(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "OnSubscriberClosed called.");

            RemoveObsoleteOperationContexts();
        }

        public OperationContext GetOperationContext(TKey key)
        {
            OperationContext operationContext;
            lock (m_operationContextDictionary)
            {
                m_operationContextDictionary.TryGetValue(key, out operationContext);
            }

            return operationContext;
        }

        public TInterface GetCallbackChannel(TKey key)
        {
            OperationContext operationContext;
            lock (m_operationContextDictionary)
            {
                m_operationContextDictionary.TryGetValue(key, out operationContext);
            }

            // An unknown key returns default(TInterface), which is null for an interface type,
            // instead of throwing.
            return operationContext != null ? operationContext.GetCallbackChannel<TInterface>() : default(TInterface);
        }

        public Dictionary<TKey, OperationContext> GetOperationContexts()
        {
            lock (m_operationContextDictionary)
            {
                // A copy, so callers can iterate it and make network calls without holding the
                // lock.
                return new Dictionary<TKey, OperationContext>(m_operationContextDictionary);
            }
        }

        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}OperationContexts keyed by [{typeof(TKey)}]:");

            lock (m_operationContextDictionary)
            {
                foreach (var kvp in m_operationContextDictionary)
                {
                    // If reading the state throws, the error is printed and the line still shows
                    // Created, the initial value.
                    var operationContextState = CommunicationState.Created;
                    try
                    {
                        operationContextState = kvp.Value.Channel.State;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"{preamble}  Could not get channel state for {kvp.Key} because {ex}");
                    }

                    Console.WriteLine($"{preamble}  Subscription key [{kvp.Key}] channel state {operationContextState}");
                }
            }
        }

        readonly Dictionary<TKey, OperationContext> m_operationContextDictionary = new Dictionary<TKey, OperationContext>();
    }
}
