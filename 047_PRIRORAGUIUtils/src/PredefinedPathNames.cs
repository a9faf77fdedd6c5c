/*
 * Keeps, for each category, the list of user-given path names read from a names.txt file in that
 * category's directory, so the GUI can offer them as choices. Init fills the shared instance from
 * CategoryNames; after that, the lookups only read the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIRORA.DisplayUtils;
using System.IO;

namespace PRIRORA.GUIUtils
{
    public class PredefinedPathNames
    {
        /// <summary>
        /// Keyed by mapped category name; a category whose directory was missing at Init has no
        /// entry at all.
        /// </summary>
        private readonly Dictionary<string, List<string>> _predefinedPathNames = new Dictionary<string, List<string>>();

        #region Singleton

        private static readonly PredefinedPathNames _instance = new PredefinedPathNames();
        public static PredefinedPathNames Instance
        {
            get { return _instance; }
        }

        #endregion // Singleton

        /// <summary>
        /// Loads all the previously accessed folders and recorded user-given names for
        /// remembering those paths that can be chosen in the GUI.
        /// </summary>
        public void Init()
        {
            var mappedCategoryNames = CategoryNames.Instance.MappedCategoryNames;
            // Sorting fixes the order in which categories are read and added.
            mappedCategoryNames.Sort();

            foreach (var categoryName in mappedCategoryNames)
            {
                var sg = new DirectoryInfo(CategoryNames.Instance.GetDirPathFromMappedCategoryName(categoryName));

                if (sg.Exists)
                {
                    LoadInPreviouslyAccessedPaths(sg, categoryName);
                }
            }
        }

        public IEnumerable<string> GetAllNames()
        {
            var allPathNames = new List<string>();
            foreach (var names in _predefinedPathNames.Values)
            {
                // Names are joined category by category in the dictionary's enumeration order, and
                // duplicates across categories are kept.
                allPathNames.AddRange(names.ToList());
            }
            return allPathNames;
        }

        public IEnumerable<string> GetNamesForCategory(string category)
        {
            if (_predefinedPathNames.TryGetValue(category, out List<string> names))
            {
                // Returns the stored list itself, not a copy.
                return names;
            }
            return Enumerable.Empty<string>();
        }

        private void LoadInPreviouslyAccessedPaths(DirectoryInfo dirName, string category)
        {
            var fileName = (dirName.FullName + @"\names.txt");

            if (!File.Exists(fileName))
            {
                // A directory without the file still records the category, with an empty list.
                _predefinedPathNames.Add(category, new List<string>());
                return;
            }

            var pathNames = new List<string>();
            using (var reader = File.OpenText(fileName))
            {
                var line = String.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    // Blank and whitespace-only lines are skipped; other lines are kept untrimmed.
                    if (!string.IsNullOrEmpty(line) && !string.IsNullOrWhiteSpace(line))
                    {
                        pathNames.Add(line);
                    }
                }
            }

            // Dictionary.Add throws if the category is already present, so Init must run only
            // once.
            _predefinedPathNames.Add(category, pathNames);
        }

        private bool ValidateCategoryName(string categoryName)
        {
            return CategoryNames.Instance.CategoryNameExists(categoryName);
        }
    }
}
