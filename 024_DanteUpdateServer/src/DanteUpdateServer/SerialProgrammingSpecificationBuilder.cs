/*
 * Finds the directory that holds a device's programming data, either as given by the caller or
 * looked up for the device. It then wraps the files found there into a
 * DanteProgrammingSpecification. An unsupported device or an unusable directory raises
 * ArgumentException instead.
 */
using System;
using System.ComponentModel.Composition;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteUpdateServer
{
	/// <summary>
	/// Creates a Programming Specification for a device.
	/// </summary>
	[Export]
	internal class SerialProgrammingSpecificationBuilder
	{
		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private ProgramDataPathLookup programDataPathLookup;

		public DanteProgrammingSpecification GetProgrammingSpecification(Device device, string programDataDirectory = null)
		{
			// Only a null directory triggers the lookup; an empty string from the caller goes
			// straight to GetFilePaths.
			if (programDataDirectory == null)
			{
				programDataDirectory = programDataPathLookup.GetProgramDataDirectory(device);
				if (string.IsNullOrEmpty(programDataDirectory))
					throw new ArgumentException("Unsupported device", nameof(device));
			}

			var fileSet = ProgramDataHelper.GetFilePaths(programDataDirectory);
			if (fileSet == null)
				throw new ArgumentException("Invalid directory", "updateFilesDirectoryPath");

			return new DanteProgrammingSpecification(device, fileSet);
		}
	}
}
