/*
 * Loads the allowed-devices XML file from disk into its serialization type with XmlSerializer and
 * logs the outcome; FindStore returns null when the file is absent or fails to load.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Serialization;

    using PRIRORA.SolraLor.AllowedDevices.Xml;
    using PRIRORA.Options;
    using PRIRORA.Severity;

    internal static class TemplateEventArgsActivityQueue
    {
        #region Constants and Fields
        /// <summary>
        /// The logger
        /// </summary>
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("AllowedDevicesXmlFileLoader", SourceLevels.Information);
        #endregion

        internal static AllowedDevicesConfigXml FindStore(string path)
        {
            AllowedDevicesConfigXml allowedDevicesConfigXml = null;
            // A missing file is not an error: it is logged only when the allowed-devices feature
            // option is on, and null is returned.
            if (File.Exists(path))
            {
                try
                {
                    using (TextReader reader = new StreamReader(path))
                    {
                        // The using block closes the file even when deserialization throws.
                        allowedDevicesConfigXml = (AllowedDevicesConfigXml)new XmlSerializer(typeof(AllowedDevicesConfigXml)).Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    // Any read or deserialization exception is caught and logged as a warning,
                    // leaving the result null.
                    TemplateEventArgsActivityQueue.logger.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Failed to load {0} XML config file at path '{1}', exception: {2}.", new object[3] { "Allowed Devices List", path, ex });
                }
                // Success is logged only when deserialization produced an object.
                if (allowedDevicesConfigXml != null)
                {
                    TemplateEventArgsActivityQueue.logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Successfully loaded {0} XML config file at path '{1}'", new object[2] { "Allowed Devices List", path });
                }
            }
            else if (Options.Options.HasAllowedDevicesListFeature)
            {
                TemplateEventArgsActivityQueue.logger.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "{0} XML config file not present at path '{1}'.", new object[2] { "Allowed Devices List", path });
            }
            return allowedDevicesConfigXml;
        }
    }
}
