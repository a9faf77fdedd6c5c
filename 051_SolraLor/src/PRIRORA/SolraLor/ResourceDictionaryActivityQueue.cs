/*
 * Translates version 1.0.0 of the allowed-devices XML into an AllowedDevicesConfig. BuildAssistant
 * walks each device entry, skips repeated names, and gathers restricted receive channels from the
 * Audio, Aes and Gpio sections into per-type integer sets. GetChannels supplies each section's
 * channels by joining its individual channel list with its expanded ranges. Missing sections are
 * logged and skipped rather than treated as errors.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.SolraLor.AllowedDevices;
    using PRIRORA.SolraLor.AllowedDevices.Xml;

    using PRIRORA.UtilsLib;

    internal class ResourceDictionaryActivityQueue : AspectAttributeActivityQueue
    {
        internal ResourceDictionaryActivityQueue()
            : base(new Version(1, 0, 0))
        {
        }

        internal override AllowedDevicesConfig BuildAssistant(AllowedDevicesConfigXml configXml)
        {
            // configXml is dereferenced here before any check, so it must not be null.
            this.logger.TraceEvent(TraceEventType.Information, 0, "Parsing {0} XML configuration file of version {1}", new object[2] { "Allowed Devices List", configXml.Version });

            // With no AllowedDevices element the result is null rather than an empty config, so
            // callers must handle null.
            if (configXml.AllowedDevices == null) {
                this.logger.TraceEvent(TraceEventType.Warning, 0, "No AllowedDevices section found in XML configuration file.");
                return null;
            }
            AllowedDevicesConfig allowedDevicesConfig = new AllowedDevicesConfig();
            foreach (DeviceXml deviceXml in configXml.AllowedDevices) {
                // Only the first entry for a name is kept; later duplicates are logged and
                // dropped.
                if (allowedDevicesConfig.ContainsAllowedDevice(deviceXml.Name)) {
                    this.logger.TraceEvent(TraceEventType.Warning, 0, "Duplicate Device name '{0}' already processed in {1} XML configuration.", new object[2] { deviceXml.Name, "Allowed Devices List" });
                    continue;
                }
                // A device with no restricted sections is still added below, with this map left
                // empty.
                Dictionary<RestrictedChannelType, HashSet<int>> restrictedChannels = new Dictionary<RestrictedChannelType, HashSet<int>>();
                if (deviceXml.RestrictedRxChannels != null) {
                    if (deviceXml.RestrictedRxChannels.Audio != null) {
                        List<int> channels = this.GetChannels(deviceXml.RestrictedRxChannels.Audio);
                        // A section that yields no channels adds no key, so the map only holds
                        // types with at least one channel.
                        if (channels.Any()) {
                            // The set drops repeats from overlapping lists and ranges, e.g.
                            // channel 3 plus range 2-4 gives {2,3,4}; the logged count is the
                            // distinct count.
                            HashSet<int> channelSet = channels.ToHashSet<int>();
                            restrictedChannels.Add(RestrictedChannelType.Audio, new HashSet<int>(channelSet));
                            this.logger.TraceEvent(TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", new object[3] { channelSet.Count, RestrictedChannelType.Audio, deviceXml.Name });
                        }
                    } else
                        this.logger.TraceEvent(TraceEventType.Verbose, 0, "No Audio section found in RestrictedRxChannels section.");
                    if (deviceXml.RestrictedRxChannels.Aes != null) {
                        List<int> channels = this.GetChannels(deviceXml.RestrictedRxChannels.Aes);
                        if (channels.Any()) {
                            HashSet<int> channelSet = channels.ToHashSet<int>();
                            restrictedChannels.Add(RestrictedChannelType.Aes, new HashSet<int>(channelSet));
                            this.logger.TraceEvent(TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", new object[3] { channelSet.Count, RestrictedChannelType.Aes, deviceXml.Name });
                        }
                    } else
                        this.logger.TraceEvent(TraceEventType.Verbose, 0, "No Aes section found in RestrictedRxChannels section.");
                    if (deviceXml.RestrictedRxChannels.Gpio != null) {
                        List<int> channels = this.GetChannels(deviceXml.RestrictedRxChannels.Gpio);
                        if (channels.Any()) {
                            HashSet<int> channelSet = channels.ToHashSet<int>();
                            restrictedChannels.Add(RestrictedChannelType.Gpio, new HashSet<int>(channelSet));
                            this.logger.TraceEvent(TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", new object[3] { channelSet.Count, RestrictedChannelType.Gpio, deviceXml.Name });
                        }
                    } else
                        this.logger.TraceEvent(TraceEventType.Verbose, 0, "No Gpi section found in RestrictedRxChannels section.");
                } else
                    this.logger.TraceEvent(TraceEventType.Warning, 0, "No RestrictedRxChannels section found in XML.");
                // Every non-duplicate device is added, even when none of its sections produced
                // channels.
                allowedDevicesConfig.AddDevice(deviceXml.Name, new AllowedDeviceRestrictedChannels(deviceXml.Name, restrictedChannels));
            }
            return allowedDevicesConfig;
        }

        /// <summary>
        /// Returns a list that may hold duplicates: explicit channels first, then each range in
        /// order, or an empty list when both are absent.
        /// </summary>
        private List<int> GetChannels(RestrictedRxChannelsListXml channelsXml)
        {
            var channels = new List<int>();
            if (channelsXml.Channels != null)
                channels.AddRange(channelsXml.Channels);
            else
                this.logger.TraceEvent(TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no individual channels.");
            if (channelsXml.Ranges != null) {
                foreach (ChannelRangeXml range in channelsXml.Ranges) {
                    // Range bounds are inclusive: start 5, end 8 gives 4 channels.
                    int num = range.EndChannel - range.StartChannel + 1;
                    // A reversed range such as start 8, end 5 gives -2 and is clamped to 1,
                    // producing only channel 8, the start.
                    if (num < 1) {
                        this.logger.TraceEvent(TraceEventType.Warning, 0, "Defined channel range is invalid. Defaulting to a range of '1'.");
                        num = 1;
                    }
                    // Yields num consecutive values beginning at StartChannel.
                    var rangeChannels = Enumerable.Range(range.StartChannel, num).ToList<int>();
                    channels.AddRange(rangeChannels);
                }
            } else
                this.logger.TraceEvent(TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no ranges.");
            return channels;
        }
    }
}
