using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using PRIRORA.TempestDante.NetworkConfig;

namespace TempestDante
{
    /// <summary>
    /// Loads the network interface settings from the XML file
    /// located beside the executable.
    /// </summary>
    internal static class OptionsSettings
    {
        private const string ConfigFileName = "DanteNetworkInterfaceConfig.xml";
        private const string RootElementName = "config";

        private const string PrimaryInterfaceElement = "primaryInterface";
        private const string SecondaryInterfaceElement = "secondaryInterface";
        private const string NameAttribute = "name";

        /// <summary>
        /// Gets the directory of the main module (ie; the folder holding app.exe)
        /// </summary>
        public static string ClearServer
        {
            get
            {
                // This is the folder of the running executable, not the working directory, so the
                // file is found wherever the program is started from.
                return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        /// <summary>
        /// Builds the network interface specification from the configuration file
        /// </summary>
        /// <returns>NicsSpecification, or null if the file or its root element is missing</returns>
        public static NicsSpecification FormatOptions()
        {
            XDocument document;

            try
            {
                // Any load failure, such as a missing file, unreadable XML or a bad path, is
                // treated the same as having no configuration.
                document = XDocument.Load(ClearServer + "\\" + ConfigFileName);
            }
            catch(Exception) { return null; }

            XElement root = document.Element(RootElementName);
            // The root must be named exactly "config", because XML names are case-sensitive.
            if (root == null) return null;

            // A missing interface element or name attribute leaves that name null, while the
            // specification itself is still returned.
            return new NicsSpecification
            {
                PrimaryInterfaceName = ReplacePane(root, PrimaryInterfaceElement),
                SecondaryInterfaceName = ReplacePane(root, SecondaryInterfaceElement)
            };
        }

        /// <summary>
        /// Returns the 'name' attribute of the given child element.
        /// </summary>
        /// <param name="element">XML element which may contain the requested child</param>
        /// <param name="childName">Name of the child element</param>
        /// <returns>System.String, or null if not found</returns>
        private static string ReplacePane(XElement element, string childName)
        {
            var name = element.Element(childName);

            if(name!=null)
            {
                var nameAttr = name.Attribute(NameAttribute);
                if(nameAttr!=null)
                {
                    return nameAttr.Value;
                }
            }
            return null;
        }
    }
}
