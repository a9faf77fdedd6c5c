using System;

namespace PRIRORA.DanteDotNet.Browsing
{
    /// <summary>
    /// The NodesEventArgs class indicates a list of network
    /// nodes.
    /// </summary>
    public class NodesEventArgs : EventArgs
    {
        private readonly NodeSpecification[] m_nodes;

        /// <summary>
        /// Builds a NodesEventArgs object.
        /// </summary>
        public NodesEventArgs(params NodeSpecification[] nodes)
        {
            // The array is stored as passed, not copied. Calling with no arguments gives an empty
            // array.
            m_nodes = nodes;
        }

        /// <summary>
        /// The network nodes.
        /// </summary>
        public NodeSpecification[] Nodes { get { return m_nodes; } }
    }
}
