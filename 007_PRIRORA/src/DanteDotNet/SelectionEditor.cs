/*
 * Keeps a cache of flow objects keyed by their position and rebuilds it from callbacks on demand.
 * ViewPage reads the current count, fetches a handle for each index, reuses or refreshes cached
 * flows, creates new ones through the factory, and reports whether anything differs. JoinComponent
 * empties the cache. Both calls lock the same object.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Routing;

namespace DanteDotNet
{
    internal class SelectionEditor<T0> where T0 : Flow
    {
        public delegate T0 StreamEventArgs(IntPtr flowHandle);
        public delegate ushort DirectoryStream();
        public delegate IntPtr PageInfo(ushort index);

        /// <summary>
        /// Guards the flows dictionary so a clear and a rebuild never interleave.
        /// </summary>
        private readonly object valueLock = new object();
        private readonly DirectoryStream countProvider;
        private readonly PageInfo handleProvider;
        private readonly StreamEventArgs flowFactory;

        /// <summary>
        /// Keyed by the ushort loop index widened to uint, not by handle.
        /// </summary>
        private Dictionary<uint, T0> flows = new Dictionary<uint, T0>();

        public SelectionEditor(DirectoryStream countProvider, PageInfo handleProvider, StreamEventArgs flowFactory)
        {
            this.countProvider = countProvider;
            this.handleProvider = handleProvider;
            this.flowFactory = flowFactory;
        }

        public void JoinComponent()
        {
            lock (valueLock)
            {
                flows.Clear();
            }
        }

        public bool ViewPage()
        {
            lock (valueLock)
            {
                var count = countProvider();
                // An empty source clears the cache and reports no change, even if flows were
                // cached before.
                if (count == 0)
                {
                    flows.Clear();
                    return false;
                }

                var updatedFlows = new Dictionary<uint, T0>();

                var changed = false;
                for (ushort i = 0; i < count; i++)
                {
                    var handle = handleProvider(i);
                    // A zero handle leaves a gap at that index and forces a true result. For
                    // example, with count 3 and index 1 returning zero, only keys 0 and 2 are
                    // stored.
                    if (handle.ToInt64() == 0)
                    {
                        changed = true;
                        continue;
                    }

                    T0 flow;
                    if (flows.ContainsKey(i))
                    {
                        flow = flows[i];
                        // Same handle keeps the cached object and just refreshes it; a different
                        // handle gets a new object and marks a change.
                        if (flow.GetId() == handle)
                        {
                            changed |= flow.RefreshProperties();
                        }
                        else
                        {
                            changed = true;
                            flow = flowFactory(handle);
                        }
                    }
                    else
                    {
                        changed = true;
                        flow = flowFactory(handle);
                    }
                    updatedFlows.Add(i, flow);
                }

                // Counts can differ with nothing flagged when the source shrank. With 4 cached
                // flows, a count of 3 and every refresh unchanged, the cache is still replaced.
                if (!changed && flows.Count == updatedFlows.Count)
                {
                    return false;
                }

                flows.Clear();
                flows = updatedFlows;
                return true;
            }
        }
    }
}
