/*
 * Scans the current directory's DLLs with MEF and imports every ICreatesDeviceDrivers found,
 * exposed through AddComponent. A missing directory or a composition error is written to the
 * console rather than thrown.
 */
namespace IODevice
{
	using PRIRORA.IODevice;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.ComponentModel.Composition.Hosting;
	using System.IO;
	using System.Linq;


	internal class XmlFileOptions
	{
		const string SearchPath = ".";
		const string SearchPattern = "*.dll";

		/// <summary>
		/// Starts empty, so AddComponent yields no creators when the catalog cannot be built.
		/// </summary>
		[ImportMany]
		IEnumerable<ICreatesDeviceDrivers> creators = Enumerable.Empty<ICreatesDeviceDrivers>();

		public XmlFileOptions()
		{
			DirectoryCatalog catalog;

			try
			{
				catalog = new DirectoryCatalog(SearchPath, SearchPattern);
			}
			catch (DirectoryNotFoundException ex)
			{
				Console.WriteLine(ex.ToString());
				return;
			}

			var container = new CompositionContainer(catalog);
			try
			{
				container.ComposeParts(this);
			}
			catch (CompositionException ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		public IEnumerable<ICreatesDeviceDrivers> AddComponent { get { return creators; } }
	}
}
