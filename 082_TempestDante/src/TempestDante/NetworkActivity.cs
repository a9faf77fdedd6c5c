using System;

using Device = DanteFacade.Browsing.Device;
using Channel = DanteFacade.Browsing.Channel;

using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante;

namespace TempestDante
{
    #region Private Class: NetworkActivity

    /// <summary>
    /// Pairs a node with the action every matching client applies to it, so the worker thread can
    /// replay the event later.
    /// </summary>
    internal sealed class NetworkActivity
    {
        #region Constructor(s)

        /// <summary>
        /// Initializes instances of this type with the specified parameters.
        /// </summary>
        /// <param name="node">
        /// A tuple describing the network activity that occurred.
        /// </param>
        /// <param name="action">
        /// An action to be taken by affected clients in response to the activity.
        /// </param>
        public NetworkActivity(NodeSpecification node, Action
            <RemoteClient, NodeSpecification> action)
        {
            m_node = node;
            m_action = action;
        }

        #endregion Constructor(s)

        public NodeSpecification Node { get { return m_node; } }

        public Action<RemoteClient, NodeSpecification> Response { get { return m_action; } }

        /// <summary>
        /// Runs the stored action for one client; called once per client that passes the node
        /// filters.
        /// </summary>
        public void NotifyClient(RemoteClient remoteClient)
        {
            Response(remoteClient, Node);
        }

        #region Fields

        /// <summary>
        /// The node associated with network activity.
        /// </summary>
        private readonly NodeSpecification m_node;

        /// <summary>
        /// The action to take in response to network activity.
        /// </summary>
        private readonly Action<RemoteClient,NodeSpecification> m_action;

        #endregion Fields
    }

    #endregion Private Class: NetworkActivity
}
