/*
 * Wraps native receive and transmit flow handles, giving each type a static handle-to-wrapper
 * cache. GetOrBuild returns the cached wrapper for a handle or constructs one. The constructor
 * registers the new instance, and Dispose(true) removes it before base disposal. Because every
 * cache access is locked, one handle maps to at most one live wrapper of each type.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class RxFlow : DanteFacade.Routing.RxFlow
    {
        #region Cache

        /// <summary>
        /// Static, so it is shared by all RxFlow instances; every read and write takes a lock on
        /// it.
        /// </summary>
        private static readonly Dictionary<IntPtr, RxFlow> cache = new Dictionary<IntPtr, RxFlow>();
        private readonly IntPtr m_handle;

        #endregion

        internal RxFlow(IntPtr handle)
            : base(handle)
        {
            m_handle = handle;
            lock (cache)
            {
                // Indexer assignment overwrites any existing entry, so constructing a second
                // wrapper for a handle replaces the cached one.
                cache[handle] = this;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block runs base disposal even if removing the entry throws.
            try
            {
                if (disposing)
                {
                    lock (cache)
                    {
                        cache.Remove(m_handle);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Static factories

        public static RxFlow GetOrBuild(IntPtr handle)
        {
            RxFlow flow;
            // The lookup and the build run under the cache lock, so only one wrapper is built per
            // handle.
            lock (cache)
            {
                // The constructor locks the cache again on the same thread; Monitor locks are
                // re-entrant, so this nesting does not block.
                return cache.TryGetValue(handle, out flow) ? flow : new RxFlow(handle);
            }
        }

        #endregion
    }

    public sealed class TxFlow : DanteFacade.Routing.TxFlow
    {
        #region Cache

        private static readonly Dictionary<IntPtr, TxFlow> cache = new Dictionary<IntPtr, TxFlow>();
        private readonly IntPtr m_handle;

        /// <summary>
        /// Routes the base class's channel lookups through TxChannel.Get.
        /// </summary>
        protected override DanteFacade.Routing.TxChannel GetTxChannel(IntPtr channelId)
        {
            return TxChannel.Get(channelId);
        }

        #endregion

        internal TxFlow(IntPtr handle)
            : base(handle)
        {
            m_handle = handle;
            lock (cache)
            {
                cache[handle] = this;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (cache)
                    {
                        cache.Remove(m_handle);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Static factories

        public static TxFlow GetOrBuild(IntPtr handle)
        {
            TxFlow flow;
            lock (cache)
            {
                // Same pattern as RxFlow: the lookup and construction share one lock, and the
                // constructor's nested lock is re-entrant.
                return cache.TryGetValue(handle, out flow) ? flow : new TxFlow(handle);
            }
        }


        #endregion
    }
}
