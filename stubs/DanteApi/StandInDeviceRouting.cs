// Stand-in for the routing side of a Dante device on the stand-in network (StandInNetwork.cs), as
// the routing functions of the Dante API reach it (RoutingDevices.cs, RoutingRequests.cs): the
// device's name (a rename changes it), the one IPv4 address the stand-in gives it (169.254.x.y, from
// the number the stand-in gives each device) and its transmit and receive channels. The placing code
// may set the channel counts (16 each unless set); a channel's id is its position from 1 and its
// default name that number in two digits ("01"). A transmit channel carries the labels added to it;
// a receive channel its name and its subscription (a transmit device and channel name, none when
// cleared). Audio, flows, latencies and formats are not modelled.
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;

public sealed unsafe partial class StandInDevice
{
    /// <summary>A transmit or receive channel of the device.</summary>
    internal sealed class RoutingChannel
    {
        public ushort Id;
        public string DefaultName, Name;
        /// <summary>A transmit channel's labels, by label id.</summary>
        public readonly SortedDictionary<ushort, string> Labels = new SortedDictionary<ushort, string>();
        /// <summary>A receive channel's subscription: the transmit device and channel names, null when none.</summary>
        public string SubscribedDevice, SubscribedChannel;
    }

    readonly Dictionary<int, RoutingChannel> m_txChannels = new Dictionary<int, RoutingChannel>();
    readonly Dictionary<int, RoutingChannel> m_rxChannels = new Dictionary<int, RoutingChannel>();

    /// <summary>The transmit channels the device has when it is opened for routing (16 unless set).</summary>
    public int TxChannelCount { get; set; } = 16;

    /// <summary>The receive channels the device has when it is opened for routing (16 unless set).</summary>
    public int RxChannelCount { get; set; } = 16;

    /// <summary>The one IPv4 address the stand-in gives the device (link-local, from its number).</summary>
    public IPAddress Address
    {
        get { return new IPAddress(new byte[] { 169, 254, DeviceId[6], DeviceId[7] }); }
    }

    /// <summary>The transmit (or receive) channel at a position from 0, made with its default name on first use.</summary>
    internal RoutingChannel Channel(bool tx, int index)
    {
        var channels = tx ? m_txChannels : m_rxChannels;
        if (!channels.TryGetValue(index, out var channel))
        {
            string name = (index + 1).ToString("00");
            channels[index] = channel = new RoutingChannel { Id = (ushort)(index + 1), DefaultName = name, Name = name };
        }
        return channel;
    }

    /// <summary>The transmit channel that carries the name, as its own or as a label; null when none does.</summary>
    internal RoutingChannel TxChannelNamed(string name)
    {
        for (int index = 0; index < TxChannelCount; index++)
        {
            var channel = Channel(true, index);
            if (channel.Name == name || channel.Labels.ContainsValue(name)) return channel;
        }
        return null;
    }

    /// <summary>Gives the device a new name (what the browse then shows).</summary>
    internal void Rename(string name)
    {
        Name = name;
        NameText = Marshal.StringToHGlobalAnsi(name);
    }
}
