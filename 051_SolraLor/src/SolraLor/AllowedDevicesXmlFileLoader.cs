/*
 * Reads the allowed-devices XML config file at a given path into an AllowedDevicesConfigXml using
 * XmlSerializer. It returns null when the file is absent or deserialization throws. Failures are
 * traced as warnings and never rethrown, so callers must handle a null result.
 */
namespace SolraLor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Serialization;
    using PRIRORA.SolraLor.AllowedDevices;
    using PRIRORA.SolraLor.AllowedDevices.Xml;
    using PRIRORA.Severity;

    /// <summary>
    /// Responsible for loading Allowed Devices configuration from a XML file.
    /// </summary>
    static class AllowedDevicesXmlFileLoader
    {
        private static readonly SeverityTraceSource ClassTraceSource = new SeverityTraceSource($"{nameof(AllowedDevicesXmlFileLoader)}", SourceLevels.Information);

        /// <summary>
        /// Loads XML file.
        /// </summary>
        /// <returns>Xml object representing the file contents (or null if unable to load).</returns>
        internal static AllowedDevicesConfigXml Load(string path)
        {
            AllowedDevicesConfigXml xmlFileLoaded = null;

            if (File.Exists(path))
            {
                try
                {
                    using (TextReader textReader = new StreamReader(path))
                    {
                        // A serializer for the root config type is built on each call.
                        var xmlSerializer = new XmlSerializer(typeof(AllowedDevicesConfigXml));
                        xmlFileLoaded = (AllowedDevicesConfigXml)xmlSerializer.Deserialize(textReader);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including I/O errors and malformed XML, is swallowed here,
                    // and the method goes on to return null.
                    ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, $"Failed to load {AllowedDevicesDatabase.FeatureName} XML config file at path '{path}', exception: {ex}.");
                }

                // After a caught exception the variable is still null, so success is logged only
                // when an object was produced.
                if (xmlFileLoaded != null)
                {
                    ClassTraceSource.TraceEvent(TraceEventType.Information, 0, $"Successfully loaded {AllowedDevicesDatabase.FeatureName} XML config file at path '{path}'");
                }
            }
            else if (Options.Options.HasAllowedDevicesListFeature)
            {
                // A missing file is traced only when the option flag is set; otherwise its absence
                // goes unlogged.
                ClassTraceSource.TraceEvent(TraceEventType.Information, 0, $"{AllowedDevicesDatabase.FeatureName} XML config file not present at path '{path}'.");
            }

            return xmlFileLoaded;
        }
    }
}
