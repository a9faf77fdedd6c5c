/*
 * Translates a version 1.0.0 AllowedDevicesConfigXml into an AllowedDevicesConfig. Each device
 * name is added once, with a map from channel type to the set of restricted receive channel
 * numbers taken from its Audio, AES and GPIO lists. GetChannelList flattens each list's individual
 * channels and inclusive ranges into one list, and Translate then de-duplicates that list into a
 * HashSet. Problems in the input are traced, not thrown: duplicate devices are skipped, inverted
 * ranges shrink to one channel, and a missing device list makes the whole result null.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor.AllowedDevices;
    using PRIRORA.SolraLor.AllowedDevices.Xml;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// An implementation of <see cref="AllowedDevicesXmlTranslator"/> which is compatible with <see cref="AllowedDevicesConfigXml"/> with a version number of 1.0.0.
    /// </summary>
    class AllowedDevicesXmlTranslatorV1 : AllowedDevicesXmlTranslator
    {
        /// <summary>
        /// Passes 1.0.0 to the base, so the trace source name carries this version.
        /// </summary>
        internal AllowedDevicesXmlTranslatorV1() : base(new Version(1, 0, 0))
        {
            
        }

        /// <inheritdoc cref="AllowedDevicesXmlTranslator.Translate"/>
        internal override AllowedDevicesConfig Translate(AllowedDevicesConfigXml xmlConfig)
        {
            InstanceTraceSource.TraceEvent(TraceEventType.Information, 0, $"Parsing {AllowedDevicesDatabase.FeatureName} XML configuration file of version {xmlConfig.Version}");

            // With no device list the result is null rather than an empty config, so
            // AllowedDevicesDatabase ends up with no configuration loaded.
            if (xmlConfig.AllowedDevices == null)
            {
                InstanceTraceSource.TraceEvent(TraceEventType.Warning, 0, $"No AllowedDevices section found in XML configuration file.");
                return null;
            }

            var allowedDevicesConfig = new AllowedDevicesConfig();

            foreach (var allowedDevice in xmlConfig.AllowedDevices)
            {
                // Only the first entry for a name is kept; any later entry with the same name is
                // skipped, and its channel lists are ignored.
                if (allowedDevicesConfig.ContainsAllowedDevice(allowedDevice.Name))
                {
                    InstanceTraceSource.TraceEvent(TraceEventType.Warning, 0, $"Duplicate Device name '{allowedDevice.Name}' already processed in {AllowedDevicesDatabase.FeatureName} XML configuration.");
                    continue;
                }

                // A type whose list yields no channels gets no key at all, so the map holds only
                // the types that have channels.
                var restrictedChannelsByType = new Dictionary<RestrictedChannelType, HashSet<int>>();

                if (allowedDevice.RestrictedRxChannels != null)
                {
                    if (allowedDevice.RestrictedRxChannels.Audio != null)
                    {
                        var audioChannels = GetChannelList(allowedDevice.RestrictedRxChannels.Audio);

                        // An empty result leaves Audio out of the map instead of mapping it to an
                        // empty set.
                        if (audioChannels.Any())
                        {
                            // Duplicates from single channels and overlapping ranges collapse
                            // here. For example, channel 3 plus range 2 to 4 gives the list
                            // [3,2,3,4] and a set of count 3.
                            var audioChannelsHashSet = EnumerableExtensions.ToHashSet(audioChannels, null);
                            restrictedChannelsByType.Add(RestrictedChannelType.Audio, new HashSet<int>(audioChannelsHashSet));
                            InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Adding {audioChannelsHashSet.Count} {RestrictedChannelType.Audio} channels for device {allowedDevice.Name}.");
                        }
                    }
                    else
                    {
                        InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"No Audio section found in RestrictedRxChannels section.");
                    }

                    if (allowedDevice.RestrictedRxChannels.Aes != null)
                    {
                        var aesChannels = GetChannelList(allowedDevice.RestrictedRxChannels.Aes);

                        if (aesChannels.Any())
                        {
                            var aesChannelsHashSet = EnumerableExtensions.ToHashSet(aesChannels, null);
                            restrictedChannelsByType.Add(RestrictedChannelType.Aes, new HashSet<int>(aesChannelsHashSet));
                            InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Adding {aesChannelsHashSet.Count} {RestrictedChannelType.Aes} channels for device {allowedDevice.Name}.");
                        }
                    }
                    else
                    {
                        InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"No Aes section found in RestrictedRxChannels section.");
                    }

                    if (allowedDevice.RestrictedRxChannels.Gpio != null)
                    {
                        var gpioChannels = GetChannelList(allowedDevice.RestrictedRxChannels.Gpio);

                        if (gpioChannels.Any())
                        {
                            var gpioChannelsHashSet = EnumerableExtensions.ToHashSet(gpioChannels, null);
                            restrictedChannelsByType.Add(RestrictedChannelType.Gpio, new HashSet<int>(gpioChannelsHashSet));
                            InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Adding {gpioChannelsHashSet.Count} {RestrictedChannelType.Gpio} channels for device {allowedDevice.Name}.");
                        }
                    }
                    else
                    {
                        InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"No Gpi section found in RestrictedRxChannels section.");
                    }
                }
                else
                {
                    InstanceTraceSource.TraceEvent(TraceEventType.Warning, 0, $"No RestrictedRxChannels section found in XML.");
                }

                // A device with no RestrictedRxChannels section is still added, with an empty map.
                allowedDevicesConfig.AddDevice(allowedDevice.Name, new AllowedDeviceRestrictedChannels(allowedDevice.Name, restrictedChannelsByType));
            }

            return allowedDevicesConfig;
        }

        /// <summary>
        /// Individual channels come first, then each range expanded in file order; duplicates are
        /// kept for the caller to remove.
        /// </summary>
        private List<int> GetChannelList(RestrictedRxChannelsListXml channelsXml)
        {
            var channelList = new List<int>();

            if (channelsXml.Channels != null)
            {
                channelList.AddRange(channelsXml.Channels);
            }
            else
            {
                InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"RestrictedRxChannelsList with no individual channels.");
            }

            if (channelsXml.Ranges != null)
            {
                foreach (var rangeXml in channelsXml.Ranges)
                {
                    // Ranges are inclusive: start 5 and end 8 give 8 - 5 + 1 = 4 channels, 5
                    // through 8.
                    var channelRange = rangeXml.EndChannel - rangeXml.StartChannel + 1;

                    // An end before the start, such as start 8 and end 5 giving -2, is clamped to
                    // one, so only the start channel is added.
                    if (channelRange < 1)
                    {
                        InstanceTraceSource.TraceEvent(TraceEventType.Warning, 0, $"Defined channel range is invalid. Defaulting to a range of '1'.");
                        channelRange = 1;
                    }

                    // StartChannel plus the count minus one must not exceed int.MaxValue, or
                    // Enumerable.Range throws here.
                    var rangeList = Enumerable.Range(rangeXml.StartChannel, channelRange).ToList();
                    channelList.AddRange(rangeList);
                }
            }
            else
            {
                InstanceTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"RestrictedRxChannelsList with no ranges.");
            }

            return channelList;
        }
    }
}
