/*
 * Builds offline Dante device drivers from saved device settings. The driver type is found by
 * matching the settings' classification name against the global factory's supported
 * classifications. The driver is then created through DeviceBuilder under a fresh hosting index,
 * given its settings and integrated through the QueueInfo import. After that it receives any
 * stored configuration snapshot, the full settings and the current network status. Any refusal
 * along the way returns null; nothing here catches exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IBuildsDeviceDriversFromSettings))]
    internal sealed class IconProvider : IBuildsDeviceDriversFromSettings
    {
        #region Instance variables

        private const DeviceOrigin Origin = DeviceOrigin.Offline;
        /// <summary>
        /// Performs integration through ReplaceMemory; supplied by MEF.
        /// </summary>
        private readonly QueueInfo integrator;
    

        #endregion // Instance variables

        #region Trace.Source

        private static readonly TraceSource traceSource = new SeverityTraceSource("TempestDante.IODevice.Construction.OfflineDeviceDriversBuilder");

        #endregion // Trace.Source

        #region Constructor & Destructor

        [ImportingConstructor]
        private IconProvider(QueueInfo integrator)
        {
            this.integrator = integrator;
        }

        #endregion // Constructor & Destructor

        #region Instance methods
        // returns null if failed

        public DanteDeviceDriver BuildDeviceDriverFromSettings(DeviceSettings deviceSettings)
        {
            // A null type means no supported classification has the settings' classification name.
            var deviceDriverType = FindDeviceDriverType(deviceSettings);
            if (deviceDriverType == null) {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                                           "BuildDeviceDriverFromSettings({0}): No device driver type available for settings {0}.",
                                           new object[] {deviceSettings});
                return null;
            }
            return BuildDeviceDriver(deviceSettings, deviceDriverType);
        }

        private DanteDeviceDriver BuildDeviceDriver(DeviceSettings deviceSettings, Type deviceDriverType)
        {
            ushort hostIndex;
            // No hosting index means null without a trace.
            if (DevicesHost.Instance.GenerateHostingIndex(out hostIndex) == false)
                return null;

            DanteDeviceDriver deviceDriver;
            using (var deviceBuilder = new DeviceBuilder(DevicesHost.Instance))
                deviceDriver = deviceBuilder.GetOrBuildDevice(hostIndex, GlobalDanteDeviceDriversFactory.Instance, deviceDriverType, DeviceOrigin.Offline) as DanteDeviceDriver;

            if (deviceDriver == null)
                return null;

            // Applied before integration, with ApplySettings following once the snapshot is
            // loaded.
            deviceDriver.ApplyPreIntegrationSettings(deviceSettings);

            if (integrator.ReplaceMemory(deviceDriver, DeviceOrigin.Offline) == false) {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                                           "BuildDeviceDriverFromSettings({0}): Failed during integration.",
                                           new object[] {deviceDriver});
                return null;
            }

            DanteDeviceConfigurationMemento danteDeviceConfigurationMemento;
            if (DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(deviceDriver.DeviceId, out danteDeviceConfigurationMemento))
                deviceDriver.LoadConfigData(danteDeviceConfigurationMemento);

            // Runs after LoadConfigData, so for any value both of them set, the settings win over
            // the snapshot.
            deviceDriver.ApplySettings(0, deviceSettings);

            // Looked up by the driver's Name; when no device is found the network status stays as
            // built.
            var device = deviceDriver.Name.GetDevice();
            
            if (device != null)
                deviceDriver.DeviceNetworkStatus = PRIRORA.DanteDotNet.DanteAPI.Browser.GetDeviceNetworkStatus(device);

            return deviceDriver;
        }

        /// <summary>
        /// Takes the first supported classification whose name matches, in the factory's
        /// enumeration order. With no match, FirstOrDefault yields a default KeyValuePair whose
        /// Value is null, which the caller reports as no driver type.
        /// </summary>
        private Type FindDeviceDriverType(DeviceSettings deviceSettings)
        {
            var matcher = new ClassificationNameMatcher();
            matcher.deviceSettings = deviceSettings;
            return
                GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications
                                               .FirstOrDefault(matcher.Matches).Value;
        }

        #endregion // Instance methods

        #region Hidden nested types

        /// <summary>
        /// Holds the settings for a single lookup so Matches can serve as the FirstOrDefault
        /// predicate.
        /// </summary>
        private sealed class ClassificationNameMatcher
        {
            #region Instance variables

            public DeviceSettings deviceSettings;

            #endregion // Instance variables

            #region Event sinks

    
            public bool Matches(KeyValuePair<Classification, Type> supportedClassification)
            {
                // Only the classification names are compared.
                return supportedClassification.Key.Name == deviceSettings.Classification.Name;
            }
    
            #endregion // Event sinks
        }


        #endregion // Hidden nested types
    }
}
