/*
 * Three event argument types for browsing: a network node with its network status, a device name
 * with its status, and a node on its own. Each type stores its constructor values in read-only
 * fields and exposes them through getters. None of them checks for null.
 */
using System;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class NodeNetworkStatusEventArgs : EventArgs
    {
        private readonly NetworkNode _networkNode;
        private readonly NodeNetworkStatus _nodeNetworkStatus;

        public NodeNetworkStatusEventArgs(NetworkNode networkNode, NodeNetworkStatus nodeNetworkStatus)
        {
            _networkNode = networkNode;
            _nodeNetworkStatus = nodeNetworkStatus;
        }

        public NetworkNode NetworkNode
        {
            get { return _networkNode; }
        }

        public NodeNetworkStatus NodeNetworkStatus
        {
            get { return _nodeNetworkStatus; }
        }
    }


    public class DeviceStatusEventArgs : EventArgs
    {
        private readonly string _deviceName;
        private readonly NodeNetworkStatus _status;
        public DeviceStatusEventArgs(string deviceName, NodeNetworkStatus status)
        {
            _deviceName = deviceName;
            _status = status;
        }

        public string DeviceName
        {
            get { return _deviceName; }
        }

        public NodeNetworkStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Produces text such as DeviceStatus[Mixer1][Online]; a null name gives empty brackets.
        /// </summary>
        public override string ToString()
        {
            return $"DeviceStatus[{DeviceName}][{Status}]";
        }
    }


    public class NodeEventArgs : EventArgs
    {
        private readonly NetworkNode _node;

        public NodeEventArgs(NetworkNode node)
        {
            _node = node;
        }

        public NetworkNode Node
        {
            get { return _node; }
        }
    }
}
