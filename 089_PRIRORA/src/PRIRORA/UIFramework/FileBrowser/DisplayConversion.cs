using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Helpers that turn directory listings and drive lists into names and view models for display.
    /// </summary>
    public static class DisplayConversion
    {
        private const string NewFolderName = "New Folder";

        /// <summary>
        /// Process the directory contents and return "New Folder N" where N is the next number in sequence that is not already used
        /// as a directory name.  If there is no "New Folder" directory in the current directory then "New Folder" is returned.
        /// </summary>
        public static string GetNextUniqueFolderName(IEnumerable<FileSystemNodeViewModel> nodes)
        {
            // Only directories are checked, so a file called "New Folder" does not force a
            // numbered name.
            return JoinPane(nodes.Where(p => p.IsDir), NewFolderName);
        }

        /// <summary>
        /// Process the file nodes within the directory contents and return "fileNameRoot N" where N is the next number in sequence that is not already used
        /// as a file name.  If there is no "fileNameRoot" file in the current directory then "fileNameRoot" is returned.
        /// </summary>
        public static string GetUniqueFileName(IEnumerable<FileSystemNodeViewModel> nodes, string fileNameRoot, string extension, bool useBrackets = false)
        {
            return JoinPane(nodes?.Where(p => p.IsFile), fileNameRoot, extension, useBrackets);
        }

        /// <summary>
        /// Returns the root alone if free, else the first free "root N" or "root (N)" counting from
        /// 1; the extension is appended only for the comparison, never to the result. For example,
        /// with "a.txt" and "a 1.txt" present, root "a" and ".txt" give "a 2".
        /// </summary>
        private static string JoinPane(IEnumerable<FileSystemNodeViewModel> dirContents, string fileNameRoot, string extension = "", bool useBrackets = false)
        {
            try
            {
                // A null listing throws here and the method returns an empty string rather than a
                // name.
                var dirFileNames = dirContents.ToList();

                var count = 1;
                var done = dirFileNames.Where(p => Equals(fileNameRoot + extension, p.Name)).Count() == 0;

                string name = fileNameRoot;

                while (!done)
                {
                    var num = useBrackets ? $"({count})" : $"{count}";
                    name = fileNameRoot + " " + num;
                    done = dirFileNames.Where(p => Equals((name + extension), p.Name)).Count() == 0;
                    count++;
                }

                return name;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public static List<SelectableDiskInfoViewModel> GetSelectableDisks(IEnumerable<DriveItem> drives, DirItem browseDir)
        {
            var items = new List<SelectableDiskInfoViewModel>();
            drives.ToList().ForEach(p => items.Add(new SelectableDiskInfoViewModel(p.SystemName)
            {
                Selected = p.SystemName == browseDir.ItemRoot,
                DisplayName = p.UserName
            }));
            return items;
        }
    }
}
