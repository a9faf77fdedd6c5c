/*
 * Assigner subclass that fixes its base settings: the constructor passes a dynamic-from-class
 * server location and low-latency mode, and the type adds nothing else.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Policy;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace NetworkIOController
{
    internal sealed class ActivatorType : Assigner
    {
        public ActivatorType()
            : base(ServerLocation.DynamicFromClass, AssignerLatencyMode.LowLatency)
        {
        }
    }
}
