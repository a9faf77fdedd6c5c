/*
 * Reads the preferred primary and secondary NIC names from an XML file beside the running
 * executable. The expected shape is a config root holding primaryInterface and secondaryInterface
 * elements, each with a name attribute.
 */
namespace TempestDante
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using PRIRORA.TempestDante.NetworkConfig;

    internal static class NicsSpecificationFile
    {
        private const string FileName = "DanteNetworkInterfaceConfig.xml";
        private const string RootElementName = "config";
        private const string PrimaryElementName = "primaryInterface";
        private const string SecondaryElementName = "secondaryInterface";
        private const string NameAttributeName = "name";


        public static string ExecutableDirectory
        {
            get { return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName); }
        }

        public static NicsSpecification Load()
        {
            XDocument document;

            // Any failure to read or parse the file, including its absence, gives null rather than
            // an exception.
            try
            {
                // The path is joined with a backslash, matching Windows paths.
                document = XDocument.Load(ExecutableDirectory + "\\" + FileName);
            }
            catch (Exception)
            {
                return null;
            }

            var root = document.Element(RootElementName);

            if (root == null)
            {
                return null;
            }

            // A missing element or attribute leaves that name null, so a file with only a primary
            // entry yields a specification with a null secondary.
            return new NicsSpecification
            {
                PrimaryInterfaceName = ReadInterfaceName(root, PrimaryElementName),
                SecondaryInterfaceName = ReadInterfaceName(root, SecondaryElementName)
            };
        }

        private static string ReadInterfaceName(XElement root, string elementName)
        {
            var element = root.Element(elementName);

            if (element != null)
            {
                var nameAttribute = element.Attribute(NameAttributeName);
                if (nameAttribute != null)
                {
                    return nameAttribute.Value;
                }
            }

            return null;
        }
    }
}
