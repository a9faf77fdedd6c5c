/*
 * Reads the primary and secondary network interface names from an XML config file kept beside the
 * running executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.TempestDante.NetworkConfig;
using System.Xml.Linq;

namespace TempestDante
{
	internal static class EmulatorSet
	{
		private const string ConfigFileName = "DanteNetworkInterfaceConfig.xml";

		private const string RootElementName = "config";

		private const string PrimaryElementName = "primaryInterface";

		private const string SecondaryElementName = "secondaryInterface";

		private const string NameAttributeName = "name";

		public static string JoinComponent
		{
			get
			{
				return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
			}
		}

		public static NicsSpecification ViewPage()
		{
			XDocument xDocument;
			try
			{
				// Any load failure, such as a missing file or malformed XML, yields null instead
				// of throwing.
				xDocument = XDocument.Load(JoinComponent + "\\" + ConfigFileName);
			}
			catch (Exception)
			{
				return null;
			}
			// A document whose root isn't named config also yields null.
			XElement xElement = xDocument.Element(RootElementName);
			if (xElement == null)
			{
				return null;
			}
			return new NicsSpecification
			{
				PrimaryInterfaceName = ReadInterfaceName(xElement, PrimaryElementName),
				SecondaryInterfaceName = ReadInterfaceName(xElement, SecondaryElementName)
			};
		}

		/// <summary>
		/// Returns the element's name attribute value, or null if the element or attribute is
		/// missing, so either interface name can be null on its own.
		/// </summary>
		private static string ReadInterfaceName(XElement parent, string elementName)
		{
			XElement xElement = parent.Element(elementName);
			if (xElement != null)
			{
				XAttribute xAttribute = xElement.Attribute(NameAttributeName);
				if (xAttribute != null)
				{
					return xAttribute.Value;
				}
			}
			return null;
		}
	}
}
