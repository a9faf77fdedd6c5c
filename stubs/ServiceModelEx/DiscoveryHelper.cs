// Stand-in for the ServiceModelEx WCF helper library (ServiceModelEx), which cannot be had:
// only AvailableTcpBaseAddress, which 064_PRIRORA calls.
using System;
using System.Net;
using System.Net.Sockets;

namespace ServiceModelEx
{
    public static class DiscoveryHelper
    {
        /// <summary>
        /// A net.tcp base address on this machine's name with a TCP port that is free right now.
        /// </summary>
        public static Uri AvailableTcpBaseAddress => new Uri("net.tcp://" + Environment.MachineName + ":" + FindAvailablePort() + "/");

        static int FindAvailablePort()
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }
    }
}
