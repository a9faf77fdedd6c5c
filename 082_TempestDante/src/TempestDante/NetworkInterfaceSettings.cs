namespace TempestDante
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Linq;
    using PRIRORA.TempestDante.NetworkConfig;

    /// <summary>
    /// Configuration functionality related to network interface selection.
    /// </summary>
    internal static class NetworkInterfaceSettings
    {
        /// <summary>
        /// Name of the network interface config file.
        /// </summary>
        private const string ConfigFileName = "DanteNetworkInterfaceConfig.xml";

        /// <summary>
        /// Name of the config element.
        /// </summary>
        private const string ConfigElementName = "config";

        /// <summary>
        /// Name of the primary interface element.
        /// </summary>
        private const string PrimaryInterfaceElementName = "primaryInterface";

        /// <summary>
        /// Name of the secondary interface element.
        /// </summary>
        private const string SecondaryInterfaceElementName = "secondaryInterface";

        /// <summary>
        /// Name of the name attribute.
        /// </summary>
        private const string NameAttributeName = "name";

        /// <summary>
        /// Gets the directory on disk that holds the config file.
        /// </summary>
        public static string ConfigDirectory => Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        /// <summary>
        /// Load network interface config from the default location or null on error.
        /// </summary>
        /// <returns>Network config specification, or null on failure.</returns>
        public static NicsSpecification LoadNicsSpecification()
        {
            XDocument configDoc;
            try
            {
                // The file sits beside the executable of the hosting process, not in the working
                // directory.
                configDoc = XDocument.Load(ConfigDirectory + "\\" + ConfigFileName);
            }
            catch (Exception)
            {
                return null;
            }

            // The root element must be named "config"; any other root gives null instead of an
            // empty specification.
            var configEl = configDoc.Element(ConfigElementName);
            // Each interface name is looked up independently, so either one can be null while the
            // other is set.
            return configEl != null ? new NicsSpecification { PrimaryInterfaceName = GetInterfaceName(configEl, PrimaryInterfaceElementName), SecondaryInterfaceName = GetInterfaceName(configEl, SecondaryInterfaceElementName) } : null;
        }

        /// <summary>
        /// Fetch a network interface name from the config.
        /// </summary>
        /// <param name="configEl">Element that contains all network interface config.</param>
        /// <param name="interfaceElName">Name of the element to load.</param>
        /// <returns>Network interface name, or null if it couldn't be loaded.</returns>
        private static string GetInterfaceName(XElement configEl, string interfaceElName)
        {
            var interfaceEl = configEl.Element(interfaceElName);
            if (interfaceEl != null)
            {
                var nameAttr = interfaceEl.Attribute(NameAttributeName);
                if (nameAttr != null)
                {
                    // An empty name attribute is returned as an empty string, not null.
                    return nameAttr.Value;
                }
            }

            return null;
        }
    }
}
