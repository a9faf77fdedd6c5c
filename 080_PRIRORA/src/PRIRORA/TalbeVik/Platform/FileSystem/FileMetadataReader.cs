using System;
using System.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public abstract class FileMetadataReader
    {
        /// <summary>
        /// Fetch meta information from an item in the directory.
        /// </summary>
        /// <param name="item">The item in the directory - may be a file or directory type.</param>
        /// <returns>The filedata for that file.</returns>
        public FileMetadata GetMetadata(DirItem item)
        {
            // Directories get only the system template flag. Files get a display name.
            if (item.IsDirectoryType)
            {
                return GetDirectoryMetadata(item);
            }
            return GetFileMetadata(item);
        }

        /// <summary>
        /// Return the file metadata.
        /// </summary>
        /// <param name="item">File item to fetch meta for.</param>
        /// <returns>The file metadata.</returns>
        protected virtual FileMetadata GetFileMetadata(DirItem item)
        {
            FileMetadata data = new FileMetadata();
            
            GetDisplayName(data, item.ItemFullPath);
            
            return data;
        }

        /// <summary>
        /// Strip the extensions from the given file name.
        /// </summary>
        /// <param name="itemName">File name to strip.</param>
        /// <returns>The stripped file name.</returns>
        protected abstract string GetNameWithoutExtensions(string itemName);

        /// <summary>
        /// Get's the path to the system Templates directory.
        /// </summary>
        /// <returns>The path.</returns>
        protected abstract string GetSystemTemplatesDirPath();

        /// <summary>
        /// Fetch the file metadata from a directory path.
        /// </summary>
        /// <param name="item">The directory to get metadata from.</param>
        /// <returns>The metadata object with some dir info in it.</returns>
        private FileMetadata GetDirectoryMetadata(DirItem item)
        {
            return new FileMetadata
            {
                IsSystemTemplateItem = item.ItemFullPath.StartsWith(GetSystemTemplatesDirPath())
            };
        }

        /// <summary>
        /// Fetch the comment out of a zip file.
        /// </summary>
        /// <param name="data">Meta class.</param>
        /// <param name="itemPath">The item to check stored in data.</param>
        protected void GetZipFileComments(FileMetadata data, string itemPath)
        {
            try
            {
                data.Notes = FileSystemFuncs.GetComment(itemPath);
            }
            catch (Exception)
            {
                // An unreadable or non-zip file gives empty notes rather than an error.
                data.Notes = "";
            }
        }

        /// <summary>
        /// Set the display name from the item's path.
        /// </summary>
        /// <param name="data">The meta data structure.</param>
        /// <param name="itemPath">The path to the item.</param>
        protected void GetDisplayName(FileMetadata data, string itemPath)
        {
            // Extensions are stripped only for existing files. Folders, and paths that have
            // vanished, keep their full name.
            if (File.Exists(itemPath))
            {
                data.DisplayName = GetNameWithoutExtensions(Path.GetFileName(itemPath));
            }
            else
            {
                data.DisplayName = Path.GetFileName(itemPath);
            }
        }
    }
}
