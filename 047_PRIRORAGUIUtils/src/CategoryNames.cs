/*
 * Keeps one shared map from category display names to the subdirectories of a root folder, built
 * by Init. Init must run before any other member, because until then the map is null and every
 * accessor throws. Each immediate subdirectory is keyed by its entry in the root's Sort.txt when
 * one exists, or else by its own name. The stored value is the directory's full path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils
{
    using TrainingCatName = String;
    using TrainingCategoryDirPath = String;

    public class CategoryNames
    {
        private static readonly CategoryNames s_instance = new CategoryNames();
        public static CategoryNames Instance { get { return s_instance; } }

        public const string WildcardName = "All";

        private Dictionary<TrainingCatName, TrainingCategoryDirPath> m_mappedCatNameToDirPath;
        private TrainingCategoryDirPath m_rootDirPath;

        /// <summary>
        /// A missing root throws FileNotFoundException and leaves any earlier map in place. Calling
        /// Init again rescans the folder and replaces the map.
        /// </summary>
        public void Init(string rootDirPath)
        {
            if (Directory.Exists(rootDirPath))
            {
                m_rootDirPath = rootDirPath;
                scanDir();
            }
            else
            {
                throw new FileNotFoundException("CategoryNames could not scan missing dir: " + rootDirPath);
            }
        }

        /// <summary>
        /// Stored values are already full paths, and Path.Combine returns a rooted second argument
        /// unchanged, so these are exactly those full paths.
        /// </summary>
        public List<string> CategoryDirPaths => m_mappedCatNameToDirPath.Values.Select(catDirName => Path.Combine(m_rootDirPath, catDirName)).ToList();

        public List<TrainingCatName> UIFilterNames
        {
            get
            {
                // The wildcard comes first, followed by the mapped names sorted with the default
                // string comparer. A category mapped to All would appear twice.
                var names = new List<string> { WildcardName };

                var sortKeyNames = m_mappedCatNameToDirPath.Keys.ToList();
                sortKeyNames.Sort();
                names.AddRange(sortKeyNames);

                return names;
            }
        }

        public List<TrainingCatName> MappedCategoryNames => m_mappedCatNameToDirPath.Keys.ToList();

        public bool CategoryNameExists(string name)
        {
            return m_mappedCatNameToDirPath.ContainsKey(name);
        }

        public string GetDirPathFromMappedCategoryName(TrainingCatName catName)
        {
                TrainingCategoryDirPath dirPath;
                if (m_mappedCatNameToDirPath.TryGetValue(catName, out dirPath))
                {
                    return Path.Combine(m_rootDirPath, dirPath);
                }
                else
                {
                    throw new InvalidOperationException("Non-existent category " + catName);
                }
        }

        private void scanDir()
        {
            m_mappedCatNameToDirPath = new Dictionary<string,string>();

            // A missing Sort.txt yields an empty map, so every directory keeps its own name.
            var sortMap = NameMapper.LoadMap( Path.Combine( m_rootDirPath, "Sort.txt" ) );
            foreach (var catDir in new DirectoryInfo(m_rootDirPath).EnumerateDirectories())
            {
                if ( sortMap.ContainsKey( catDir.Name ) )
                {
                    // Add throws ArgumentException if two directories end up with the same name,
                    // for example when one is renamed to another directory's name.
                    m_mappedCatNameToDirPath.Add( sortMap[catDir.Name], catDir.FullName );
                }
                else
                {
                    m_mappedCatNameToDirPath.Add( catDir.Name, catDir.FullName );
                }
            }
        }
    }
}
