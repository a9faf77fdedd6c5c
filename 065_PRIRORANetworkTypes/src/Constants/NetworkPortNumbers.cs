/*
 * Gathers the TCP and UDP port numbers used between the programs. They are constants, so both
 * sides of a connection compile in the same number, and a change takes effect only when every user
 * is rebuilt.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class NetworkPortNumbers
    {
        public const int DspConnectionTcpPort = 50000;
        public const int EmberPlusTcpPort = 9096;
        public const int ProductionAutomationTcpPort = 10001;
        public const int LogitonixGuiPort = 11511;

        /// <summary>
        /// The meter ports form one consecutive block from 15850 to 15866, and each receiver or
        /// forwarding target has its own port. A new target should take the next free number rather
        /// than share one. The meter bridge screen ports are not adjacent: TabletBridge sits at
        /// 15858 between Screen1 and Screen2.
        /// </summary>
        public const int MeterRxPrimaryNetworkUdpPort = 15850;
        public const int MeterRxSecondaryNetworkUdpPort = 15851;
        public const int MeterDataForwardFrontPanelUdpPort = 15852;
        public const int MeterDataForwardOverviewUdpPort = 15853;
        public const int MeterDataForwardMetersDisplayUdpPort = 15854;
        public const int MeterDataForwardControlSurfaceUdpPort = 15855;
        public const int MeterDataForwardSmallScreenUdpPort = 15856;
        public const int MeterDataForwardMeterBridgeScreen1UdpPort = 15857;
        public const int MeterDataForwardTabletBridgeUdpPort = 15858;
        public const int MeterDataForwardMeterBridgeScreen2UdpPort = 15859;
        public const int MeterDataForwardMeterBridgeScreen3UdpPort = 15860;
        public const int MeterDataForwardMeterBridgeScreen4UdpPort = 15861;
        public const int MeterDataForwardMeterBridgeScreen5UdpPort = 15862;
        public const int MeterRxDawUdpPort = 15863;
        public const int MeterDataForwardTinyScreenUdpPort = 15864;
        public const int MeterDataForwardChannelView1UdpPort = 15865;
        public const int MeterDataForwardChannelView2UdpPort = 15866;
        /// <summary>
        /// A second block, 16004 to 16009, holds the OSC, TSL UMD and discovery ports, kept apart
        /// from the meter block.
        /// </summary>
        public const int OscSendPort = 16004;
        public const int TslUmdBroadcastPort = 16005;
        public const int TslUmdMockServerSendPort = 16006;
        public const int UdpControlRoomExternalDiscoveryBroadcastPort = 16007;
        public const int UdpControlRoomInternalDiscoveryBroadcastPort = 16008;
        public const int UdpControlRoomInternalPluginDiscoveryPort = 16009;

        // UDP MIDI port number: 21928 to 21947

        public const int UdpMidiPortBase = 21928;
        /// <summary>
        /// With base 21928 and 20 ports, the MIDI range ends at 21928 + 20 - 1 = 21947, matching
        /// the comment above. Changing either value moves the end of the range.
        /// </summary>
        public const int UdpMidiNumPorts = 20;
    }
}
