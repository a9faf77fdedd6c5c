using System;
using System.ComponentModel.Composition;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.Severity;

namespace DanteUpdateServer
{
    [Export]
    internal class ProgrammingSpecificationProvider
    {
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private ProgramDataPathLookup programDataPathLookup;



        /// <summary>
        /// Provides the default firmware update specification for a device.
        /// This method scans the local machine for update files for the specified hardware type.
        /// </summary>
        /// <param name="device">
        /// The target device which the files will be applicable to.
        /// </param>
        /// <param name="updateFilesDirectoryPath">
        /// The path to the directory where firmware update files are located, or <see langword="null"/>
        /// to use the program data directory of <paramref name="device"/>.
        /// </param>
        /// <returns>
        /// A new <see cref="DanteProgrammingSpecification"/> with populated update files.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// No program data directory is known for <paramref name="device"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="updateFilesDirectoryPath"/> is an invalid path.
        /// </exception>
        public DanteProgrammingSpecification GetProgrammingSpecification(Device device,
                                                                         string updateFilesDirectoryPath = null)
        {
            // Only a null path falls back to the device's program data directory; an empty string
            // is passed on to GetFilePaths unchanged.
            if (updateFilesDirectoryPath == null)
            {
                updateFilesDirectoryPath = programDataPathLookup.GetProgramDataDirectory(device);
                // Null or empty from the lookup means the device type has no known update
                // directory.
                if (string.IsNullOrEmpty(updateFilesDirectoryPath))
                {
                    throw new ArgumentException("Unsupported device", nameof(device));
                }
            }

            System.Collections.Generic.Dictionary<IndexedMemoryBlockId, string> filePaths =
                ProgramDataHelper.GetFilePaths(updateFilesDirectoryPath);
            // A null map from GetFilePaths is taken as an unusable directory.
            if (filePaths == null)
            {
                throw new ArgumentException("Invalid directory", nameof(updateFilesDirectoryPath));
            }

            // The path map is keyed by memory block ID.
            return new DanteProgrammingSpecification(device, filePaths);
        }
    }
}
