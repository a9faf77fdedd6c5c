/*
 * Reads an allowed-devices XML configuration from disk and turns it into an AllowedDevicesConfig,
 * which maps each device name to the receive channels it restricts for each channel type. The
 * static loader deserializes the file into AllowedDevicesConfigXml and returns null when the file
 * is absent or cannot be read, so callers must check the result before translating it. A
 * translator for a given format version, here 1.0.0, then walks the deserialized devices. It
 * expands explicit channel numbers and inclusive ranges into integer sets and registers one entry
 * per distinct device name. Problems in the file are traced as warnings and skipped rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PRIRORA.SolraLor.AllowedDevices.Xml;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.AllowedDevices
{
    internal static class AllowedDevicesXmlFileLoader
    {
        private static readonly SeverityTraceSource ConsoleTraceSource = new SeverityTraceSource(nameof(AllowedDevicesXmlFileLoader), SourceLevels.Information);
        
        /// <summary>
        /// Returns the deserialized configuration, or null when the file does not exist or
        /// deserialization throws; the exception is caught and traced, never passed on to the
        /// caller.
        /// </summary>
        internal static AllowedDevicesConfigXml Load(string path)
        {
            AllowedDevicesConfigXml cfgXml = null;
            if (File.Exists(path))
            {
                try
                {
                    using (TextReader reader = new StreamReader(path))
                    {
                        // The using block disposes the reader even when Deserialize throws, so a
                        // malformed file does not leave the file handle open.
                        cfgXml = (AllowedDevicesConfigXml)new XmlSerializer(typeof(AllowedDevicesConfigXml)).Deserialize(reader);
                    }
                }
                catch (Exception xcp)
                {
                    ConsoleTraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load {0} XML config file at path '{1}', exception: {2}.", "Allowed Devices List", path, xcp);
                }

                // cfgXml is still null here if the catch ran, so the success message is written
                // only after deserialization succeeded.
                if (cfgXml != null)
                {
                    ConsoleTraceSource.TraceEvent(TraceEventType.Information, 0, "Successfully loaded {0} XML config file at path '{1}'", "Allowed Devices List", path);
                }
            }
            else
            {
                // The missing file is reported only when the allowed-devices option is enabled; in
                // both cases null is returned.
                if (Options.Options.HasAllowedDevicesListFeature)
                {
                    ConsoleTraceSource.TraceEvent(TraceEventType.Information, 0, "{0} XML config file not present at path '{1}'.", "Allowed Devices List", path);
                }
            }
            return cfgXml;
        }
    }
    
    
    internal abstract class AllowedDevicesXmlTranslator
    {
        protected readonly SeverityTraceSource ConsoleTraceSource;
        protected Version Version;

        protected AllowedDevicesXmlTranslator(Version version)
        {
            Version = version;
            // The trace source name includes the version, for example
            // "AllowedDevicesXmlTranslator_1.0.0" for the V1 translator, so messages from
            // different format versions can be told apart.
            ConsoleTraceSource = new SeverityTraceSource($"{nameof(AllowedDevicesXmlTranslator)}_{Version}", SourceLevels.Information);
        }

        internal abstract AllowedDevicesConfig Translate(AllowedDevicesConfigXml cfgXml);
    }

    

    internal class AllowedDevicesXmlTranslatorV1 : AllowedDevicesXmlTranslator
    {
        internal AllowedDevicesXmlTranslatorV1() : base(new Version(1, 0, 0))
        {
        }

        /// <summary>
        /// Returns null when the AllowedDevices section is missing. Otherwise it returns a config
        /// with one entry per distinct device name, which is empty if the section lists no devices.
        /// </summary>
        internal override AllowedDevicesConfig Translate(AllowedDevicesConfigXml cfgXml)
        {
            ConsoleTraceSource.TraceEvent(TraceEventType.Information, 0, "Parsing {0} XML configuration file of version {1}", "Allowed Devices List", cfgXml.Version);

            if (cfgXml.AllowedDevices == null)
            {
                ConsoleTraceSource.TraceEvent(TraceEventType.Warning, 0, "No AllowedDevices section found in XML configuration file.");
                return null;
            }

            AllowedDevicesConfig config = new AllowedDevicesConfig();
            foreach (DeviceXml deviceXml in cfgXml.AllowedDevices)
            {
                // The first device with a given name wins; later devices with the same name are
                // ignored entirely, including their channels.
                if (config.ContainsAllowedDevice(deviceXml.Name))
                {
                    ConsoleTraceSource.TraceEvent(TraceEventType.Warning, 0, "Duplicate Device name '{0}' already processed in {1} XML configuration.", deviceXml.Name, "Allowed Devices List");
                    continue;
                }
                // A channel type gets a key only when at least one channel is found for it, so an
                // absent key means no restriction of that type was configured.
                Dictionary<RestrictedChannelType, HashSet<int>> dictionary = new Dictionary<RestrictedChannelType, HashSet<int>>();
                if (deviceXml.RestrictedRxChannels != null)
                {
                    if (deviceXml.RestrictedRxChannels.Audio != null)
                    {
                        List<int> list = GetChannels(deviceXml.RestrictedRxChannels.Audio);
                        if (list.Any())
                        {
                            // Converting to a set collapses repeated channels, including those
                            // listed singly and again inside a range. For example, channel 3 plus
                            // range 1 to 4 yields four channels, and the logged count reflects
                            // that.
                            HashSet<int> restrictedChannels = UtilsLib.EnumerableExtensions.ToHashSet(list);
                            dictionary.Add(RestrictedChannelType.Audio, new HashSet<int>(restrictedChannels));
                            ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", restrictedChannels.Count, RestrictedChannelType.Audio, deviceXml.Name);
                        }
                    }
                    else
                    {
                        ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "No Audio section found in RestrictedRxChannels section.");
                    }

                    if (deviceXml.RestrictedRxChannels.Aes != null)
                    {
                        List<int> list2 = GetChannels(deviceXml.RestrictedRxChannels.Aes);
                        if (list2.Any())
                        {
                            HashSet<int> restrictedChannels2 = UtilsLib.EnumerableExtensions.ToHashSet(list2);
                            dictionary.Add(RestrictedChannelType.Aes, new HashSet<int>(restrictedChannels2));
                            ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", restrictedChannels2.Count, RestrictedChannelType.Aes, deviceXml.Name);
                        }
                    }
                    else
                    {
                        ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "No Aes section found in RestrictedRxChannels section.");
                    }
                    
                    if (deviceXml.RestrictedRxChannels.Gpio != null)
                    {
                        List<int> list3 = GetChannels(deviceXml.RestrictedRxChannels.Gpio);
                        if (list3.Any())
                        {
                            HashSet<int> restrictedChannels3 = UtilsLib.EnumerableExtensions.ToHashSet(list3);
                            dictionary.Add(RestrictedChannelType.Gpio, new HashSet<int>(restrictedChannels3));
                            ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", restrictedChannels3.Count, RestrictedChannelType.Gpio, deviceXml.Name);
                        }
                    }
                    else
                    {
                        ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "No Gpi section found in RestrictedRxChannels section.");
                    }
                }
                else
                {
                    ConsoleTraceSource.TraceEvent(TraceEventType.Warning, 0, "No RestrictedRxChannels section found in XML.");
                }
                // The device is registered even when it has no RestrictedRxChannels section; its
                // dictionary is then empty.
                config.AddDevice(deviceXml.Name, new AllowedDeviceRestrictedChannels(deviceXml.Name, dictionary));
            }
            return config;
        }
        
        /// <summary>
        /// Collects the individual channels first, then appends every range in order. The returned
        /// list may hold duplicates, which the caller removes by converting it to a set.
        /// </summary>
        private List<int> GetChannels(RestrictedRxChannelsListXml restrictedList)
        {
            List<int> list = new List<int>();
            if (restrictedList.Channels != null)
            {
                list.AddRange(restrictedList.Channels);
            }
            else
            {
                ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no individual channels.");
            }

            if (restrictedList.Ranges != null)
            {
                foreach (ChannelRangeXml rangeXml in restrictedList.Ranges)
                {
                    // Ranges include both ends: StartChannel 5 and EndChannel 8 give count 4,
                    // which produces 5, 6, 7 and 8.
                    int count = rangeXml.EndChannel - rangeXml.StartChannel + 1;
                    // When EndChannel is below StartChannel, the range falls back to the single
                    // channel StartChannel. For example, start 8 and end 5 give count -2, so only
                    // channel 8 is added.
                    if (count < 1)
                    {
                        ConsoleTraceSource.TraceEvent(TraceEventType.Warning, 0, "Defined channel range is invalid. Defaulting to a range of '1'.");
                        count = 1;
                    }
                    var range = Enumerable.Range(rangeXml.StartChannel, count).ToList();
                    list.AddRange(range);
                }
            }
            else
            {
                ConsoleTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no ranges.");
            }
            return list;
        }
    }
}
