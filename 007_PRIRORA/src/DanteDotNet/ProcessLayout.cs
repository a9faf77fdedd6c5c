/*
 * Keeps a map of flow wrappers in step with a list read through three delegates: one returns the
 * flow count, one returns a handle for an index, and one builds a wrapper from a handle.
 * ResolveGroup rebuilds the map, reusing a wrapper when its index still holds the same handle, and
 * reports whether anything changed. UnregisterDialog empties the map. Both methods run under the
 * same lock, so a rebuild and a clear never overlap.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Routing;

namespace DanteDotNet
{
    internal class ProcessLayout<T> where T : Flow
    {
        private readonly object m_leavesLock = new object();
        /// <summary>
        /// Keyed by position index in the list, not by handle, so a flow that moves to another
        /// index is rebuilt.
        /// </summary>
        private Dictionary<uint, T> m_flows = new Dictionary<uint, T>();

        private readonly TreeNodeList m_treeNodeListFunc;
        private readonly FunctionInvoker m_functionInvoker;
        private readonly BuilderSet m_builderSet;

        public delegate T BuilderSet(IntPtr flowHandle);
        public delegate IntPtr FunctionInvoker(ushort index);
        public delegate ushort TreeNodeList();

        public ProcessLayout(TreeNodeList treeNodeListFunc
            , FunctionInvoker functionInvoker
            , BuilderSet builderSet)
        {
            m_treeNodeListFunc = treeNodeListFunc;
            m_functionInvoker = functionInvoker;

            m_builderSet = builderSet;
        }

        public void UnregisterDialog()
        {
            lock (m_leavesLock)
            {
                m_flows.Clear();
            }
        }

        public bool ResolveGroup()
        {
            lock (m_leavesLock)
            {
                ushort newFlowCount = m_treeNodeListFunc();

                // A zero count empties the map but returns false, even when flows were held
                // before.
                if (newFlowCount == 0)
                {
                    m_flows.Clear();
                    return false;
                }

                Dictionary<uint, T> newFlows =
                    new Dictionary<uint, T>();

                bool flowsChanged = false;

                for (ushort i = 0; i < newFlowCount; i++)
                {
                    IntPtr incomingFlowHandle = m_functionInvoker(i);
                    // A null handle leaves its index out of the new map and counts as a change.
                    if (incomingFlowHandle.ToInt64() == 0L)
                    {
                        flowsChanged = true;
                        continue;
                    }

                    T flow;
                    if (m_flows.ContainsKey(i))
                    {
                        flow = m_flows[i];

                        // A matching handle reuses the wrapper, and its refresh result can still
                        // mark a change.
                        if (flow.GetId() == incomingFlowHandle)
                        {
                            flowsChanged |= flow.RefreshProperties();
                        }
                        else
                        {
                            flowsChanged = true;
                            flow = m_builderSet(incomingFlowHandle);
                        }
                    }
                    else
                    {
                        flowsChanged = true;
                        flow = m_builderSet(incomingFlowHandle);
                    }

                    newFlows.Add(i, flow);
                }

                // Catches shrinkage: old indices 0, 1 and 2 against a new count of 2 with no other
                // change gives counts 2 and 3, so the map is replaced and true is returned.
                if (!flowsChanged && newFlows.Count == m_flows.Count)
                {
                    return false;
                }

                m_flows.Clear();
                m_flows = newFlows;

                return true;
            }
        }
    }
}
