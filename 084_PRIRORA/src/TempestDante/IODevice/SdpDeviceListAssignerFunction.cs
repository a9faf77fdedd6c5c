/*
 * Publishes the SDP device list to displays as an assigner function named "SdpDeviceList" that
 * takes no input. SendDeviceList turns each index/device entry into an (index,
 * SdpDeviceInformation) tuple. For each entry it searches the currently valid SDP descriptors for
 * one with the same Guid. When that descriptor has a session, it fills in session details and
 * media clock addresses; otherwise it reports only the device name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace TempestDante.IODevice
{
    internal class SdpDeviceListAssignerFunction : AssignerFunction
    {
        public SdpDeviceListAssignerFunction()
            : base("SdpDeviceList", AssignerRegularity.Other, AssignerRegularityHelper.Min(AssignerRegularity.Other), 0, DisplayAs.String, SdpDeviceListValueEventArgs.Empty,
                    InputValidity.NoInput, OutputValidity.OnlyAssignmentConditioner, DisplayUnits.None, LedColourType.Normal, true)
        {
        }

        public void SendDeviceList(Dictionary<int, PRIRORA.TempestDante.IODevice.SdpDevice> sdpDevicesByIndex)
        {
            // The dictionary's enumeration order is not tied to key order, so each tuple carries
            // its index explicitly.
            SendToDisplays(new SdpDeviceListValueEventArgs(sdpDevicesByIndex.Select(this.CreateDeviceInformation).ToList()));
        }

        protected override void Input(ValueEventArgs e)
        {
            
        }

        private Tuple<int, SdpDeviceInformation> CreateDeviceInformation(KeyValuePair<int, PRIRORA.TempestDante.IODevice.SdpDevice> entry)
        {
            var matcher = new SdpMatcher() {entry = entry};

            // Searches all valid descriptors on every call instead of using data stored on the
            // device.
            DanteFacade.Browsing.Sdp sdp = DanteFacade.Browsing.Sdp.GetAllValidSdpDescriptors().FirstOrDefault(matcher.Matches);

            if (sdp?.Session != null)
            {
                var information = sdp.Session.Information;
                var address = sdp.Session.OriginatorIpAddress.ToString();
                var sessionId = sdp.Session.Id.ToString();
                var chan = sdp.Session.StreamNumChannels;
                var smplrate = sdp.Session.StreamSampleRate;
                var subdomain = sdp.Session.NetworkClockSubdomain;
                var primaryMediaClock = string.Empty;
                var secondaryMediaClock = string.Empty;
                // Clock strings have the form "address : port". With no media sections, the
                // session-level connection address and stream port become the primary clock, and
                // with one media only a primary is set. With two or more, the first two media give
                // the primary and secondary, and the rest are ignored.
                if (sdp.Medias.Count == 0)
                {
                    primaryMediaClock = sdp.Session.ConnectionAddress.ToString() + " : " + sdp.Session.StreamPort.ToString();
                    secondaryMediaClock = string.Empty;
                }
                else if (sdp.Medias.Count == 1)
                {
                    primaryMediaClock = sdp.Medias[0].ConnectionAddress.ToString() + " : " + sdp.Medias[0].Port.ToString();
                    secondaryMediaClock = string.Empty;
                }
                else
                {
                    primaryMediaClock = sdp.Medias[0].ConnectionAddress.ToString() + " : " + sdp.Medias[0].Port.ToString();
                    secondaryMediaClock = sdp.Medias[1].ConnectionAddress.ToString() + " : " + sdp.Medias[1].Port.ToString();
                }

                return new Tuple<int, SdpDeviceInformation>(entry.Key, new SdpDeviceInformation(entry.Value.Name,
                    information, address, sessionId, chan, smplrate,
                    subdomain, primaryMediaClock, secondaryMediaClock));

            }
            // Reached when no valid descriptor has the device's Guid, or when the match has no
            // session.
            return new Tuple<int, SdpDeviceInformation>(entry.Key, new SdpDeviceInformation(entry.Value.Name));

        }
        /// <summary>
        /// Holds the entry so that Matches can serve as a predicate comparing a descriptor's Guid
        /// with that entry's device.
        /// </summary>
        class SdpMatcher
        {
            public KeyValuePair<int, PRIRORA.TempestDante.IODevice.SdpDevice> entry;

            public bool Matches(DanteFacade.Browsing.Sdp sdp)
            {
                return sdp.Guid == this.entry.Value.Guid;
            }
        }
    }
}
