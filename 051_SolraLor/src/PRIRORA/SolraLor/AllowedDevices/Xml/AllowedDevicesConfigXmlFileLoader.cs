/*
 * Reads the allowed-devices list XML file from disk into an AllowedDevicesConfigXml through
 * XmlSerializer and logs the outcome to a trace source. Any failure gives a null result instead of
 * an exception, so callers must handle null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using PRIRORA.Options;
using PRIRORA.SolraLor.AllowedDevices.Xml;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    internal static class AllowedDevicesConfigXmlFileLoader
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("AllowedDevicesXmlFileLoader", SourceLevels.Information);

        /// <summary>
        /// Returns null when the file is absent, cannot be opened or parsed, or holds some other
        /// root type.
        /// </summary>
        internal static AllowedDevicesConfigXml LoadFile(string filePath)
        {
            AllowedDevicesConfigXml allowedDevicesConfigXml = null;
            if (File.Exists(filePath))
            {
                try
                {
                    using (TextReader reader = new StreamReader(filePath))
                    {
                        // The 'as' cast leaves the result null if the deserialized object is not
                        // an AllowedDevicesConfigXml.
                        allowedDevicesConfigXml =  new XmlSerializer(typeof(AllowedDevicesConfigXml)).Deserialize(reader) as AllowedDevicesConfigXml;
                    }
                }
                catch (Exception exception)
                {
                    // Any exception from opening or parsing stops here and is only traced as a
                    // warning, and the method then returns null.
                    TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load {0} XML config file at path '{1}', exception: {2}.", "Allowed Devices List", filePath, exception);
                }
                if (allowedDevicesConfigXml != null)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "Successfully loaded {0} XML config file at path '{1}'", "Allowed Devices List", filePath);
                }
            }
            else if (Options.Options.HasAllowedDevicesListFeature)
            {
                // A missing file is reported only when the allowed-devices feature option is on;
                // otherwise it passes silently.
                TraceSource.TraceEvent(TraceEventType.Information, 0, "{0} XML config file not present at path '{1}'.", "Allowed Devices List", filePath);
            }
            return allowedDevicesConfigXml;
        }
    }
}
