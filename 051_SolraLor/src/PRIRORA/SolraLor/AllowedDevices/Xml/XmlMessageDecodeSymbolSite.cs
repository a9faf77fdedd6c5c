/*
 * Turns the deserialized allowed-devices XML model into an AllowedDevicesConfig keyed by device
 * name. An abstract translator holds a version and a trace source named after it, and the version
 * 1.0.0 subclass does the work. For each device it builds a map from restricted channel type
 * (Audio, Aes, Gpio) to the set of receive channel numbers, which GetChannels gathers from
 * explicit channel lists and inclusive start-end ranges. Faulty or missing sections are traced and
 * skipped without failing the whole translation, except a missing AllowedDevices list, which
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    internal abstract class AllowedDevicesXmlTranslator
    {
        #region Internal/Protected Methods
        internal abstract AllowedDevicesConfig Translate(AllowedDevicesConfigXml configXml);
        protected AllowedDevicesXmlTranslator(Version version)
        {
            this.version = version;
            // A null version still works, because the trace source is then named with nothing
            // after the underscore.
            this.traceSource = new SeverityTraceSource("AllowedDevicesXmlTranslator_" + this.version?.ToString(), System.Diagnostics.SourceLevels.Information);
        }
        #endregion
        #region Protected fields
        protected readonly SeverityTraceSource traceSource;
        protected Version version;
        #endregion
    }

    /// <summary>
    /// Handles the version 1.0.0 layout of the file.
    /// </summary>
    internal class AllowedDevicesXmlTranslatorV1 : AllowedDevicesXmlTranslator
    {
        internal AllowedDevicesXmlTranslatorV1()
            : base(new Version(1, 0, 0))
        {
        }
        internal override AllowedDevicesConfig Translate(AllowedDevicesConfigXml configXml)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Parsing {0} XML configuration file of version {1}", "Allowed Devices List", configXml.Version);
            // Without a device list there is nothing to translate, so null is returned instead of
            // an empty config.
            if (configXml.AllowedDevices == null)
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "No AllowedDevices section found in XML configuration file.");
                return null;
            }
            AllowedDevicesConfig allowedDevicesConfig = new AllowedDevicesConfig();
            // Devices are handled in file order, and that order decides which duplicate is kept.
            foreach (DeviceXml allowedDeviceXml in configXml.AllowedDevices)
            {
                // Names are checked against devices already added, so the first entry with a given
                // name wins and later duplicates are dropped whole, channels included.
                if (allowedDevicesConfig.ContainsAllowedDevice(allowedDeviceXml.Name))
                {
                    this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Duplicate Device name '{0}' already processed in {1} XML configuration.", allowedDeviceXml.Name, "Allowed Devices List");
                }
                else
                {
                    // A channel type gets a key only if it ends up with at least one channel; a
                    // device with no restrictions gets an empty map but is still added.
                    Dictionary<RestrictedChannelType, HashSet<int>> dictionary = new Dictionary<RestrictedChannelType, HashSet<int>>();
                    if (allowedDeviceXml.RestrictedRxChannels != null)
                    {
                        if (allowedDeviceXml.RestrictedRxChannels.Audio != null)
                        {
                            List<int> source = GetChannels(allowedDeviceXml.RestrictedRxChannels.Audio);
                            // An Audio section that lists no channels and no ranges adds no key at
                            // all.
                            if (source.Any())
                            {
                                HashSet<int> ts = EnumerableExtensions.ToHashSet(source, null);
                                // The set drops repeats, so channel 3 plus a range of 2-4 gives
                                // {2,3,4}, and the traced count is this distinct count.
                                dictionary.Add(RestrictedChannelType.Audio, new HashSet<int>(ts));
                                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", ts.Count, RestrictedChannelType.Audio, allowedDeviceXml.Name);
                            }
                        }
                        else
                        {
                            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "No Audio section found in RestrictedRxChannels section.");
                        }
                        if (allowedDeviceXml.RestrictedRxChannels.Aes != null)
                        {
                            List<int> source = GetChannels(allowedDeviceXml.RestrictedRxChannels.Aes);
                            if (source.Any())
                            {
                                HashSet<int> hashSet2 = EnumerableExtensions.ToHashSet(source, null);
                                dictionary.Add(RestrictedChannelType.Aes, new HashSet<int>(hashSet2));
                                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", hashSet2.Count, RestrictedChannelType.Aes, allowedDeviceXml.Name);
                            }
                        }
                        else
                        {
                            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "No Aes section found in RestrictedRxChannels section.");
                        }
                        if (allowedDeviceXml.RestrictedRxChannels.Gpio != null)
                        {
                            List<int> source = GetChannels(allowedDeviceXml.RestrictedRxChannels.Gpio);
                            if (source.Any())
                            {
                                HashSet<int> hashSet3 = EnumerableExtensions.ToHashSet(source, null);
                                dictionary.Add(RestrictedChannelType.Gpio, new HashSet<int>(hashSet3));
                                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", hashSet3.Count, RestrictedChannelType.Gpio, allowedDeviceXml.Name);
                            }
                        }
                        else
                        {
                            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "No Gpi section found in RestrictedRxChannels section.");
                        }
                    }
                    else
                    {
                        // A device with no RestrictedRxChannels section is still added below, with
                        // no channel restrictions.
                        this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "No RestrictedRxChannels section found in XML.");
                    }
                    allowedDevicesConfig.AddDevice(allowedDeviceXml.Name, new AllowedDeviceRestrictedChannels(allowedDeviceXml.Name, dictionary));
                }
            }
            return allowedDevicesConfig;
        }
        /// <summary>
        /// Joins the explicit channel numbers and then every expanded range into one list, which
        /// may hold repeats; either part may be absent.
        /// </summary>
        private List<int> GetChannels(RestrictedRxChannelsListXml channelsXml)
        {
            List<int> list = new List<int>();
            if (channelsXml.Channels != null)
            {
                list.AddRange(channelsXml.Channels);
            }
            else
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no individual channels.");
            }
            if (channelsXml.Ranges != null)
            {
                foreach (ChannelRangeXml channelRangeXml in channelsXml.Ranges)
                {
                    // Ranges include both ends: StartChannel 5 and EndChannel 8 give 8 - 5 + 1 = 4
                    // channels, 5 through 8.
                    int num = channelRangeXml.EndChannel - channelRangeXml.StartChannel + 1;
                    // A reversed range such as 8 to 5 gives -2 here and is clamped to a count of
                    // 1, which yields only the start channel 8.
                    if (num < 1)
                    {
                        this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Defined channel range is invalid. Defaulting to a range of '1'.");
                        num = 1;
                    }
                    List<int> collection = Enumerable.Range(channelRangeXml.StartChannel, num).ToList<int>();
                    list.AddRange(collection);
                }
            }
            else
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no ranges.");
            }
            return list;
        }
    }
}
