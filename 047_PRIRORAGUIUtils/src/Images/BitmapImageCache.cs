/*
 * Keeps one process-wide store of frozen WPF bitmaps, grouped by image category, with each
 * category tied to one root directory. A category must exist before images can be added or
 * fetched. CreateImageCategory makes it, and AddImagesFromSubDirs creates it first. Without it,
 * calls only trace an error and GetImage returns null. Images are read from disk when added and
 * keyed by full file path in a private SolutionType per category. Every read and write of the
 * category table and its stores runs under a lock on CategorySolutions, so calls from different
 * threads are serialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using HelperClasses = PRIRORA.GUIUtils.HelperClasses;

namespace PRIRORA.GUIUtils.Images
{
    public static class BitmapImageCache
    {
        #region Fields

        /// <summary>
        /// Trace source named after this class through reflection, logging at Information level and
        /// above.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new HelperClasses.GuiSeverityTraceSource(MethodInfo.GetCurrentMethod().ReflectedType.Name, System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// CreateImageCategory and AddImagesFromSubDirs index this map directly, so a category with
        /// no entry here would throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ImageCategory, string> ImageCategoryToRootDir = new Dictionary<ImageCategory, string>
        {
            {ImageCategory.Uncategorised, SystemFilePaths.UncategorisedImagesDir},
            {ImageCategory.Automation, SystemFilePaths.AutomationImagesDir},
            {ImageCategory.Eyeconix, SystemFilePaths.EyeconixDir},
            {ImageCategory.Fx, SystemFilePaths.FxImagesDir},
            {ImageCategory.IoSetup, SystemFilePaths.IoSetupImagesDir},
            {ImageCategory.StatusBar, SystemFilePaths.StatusBarImagesDir},
            {ImageCategory.ManualRouting, SystemFilePaths.ManualRoutingImagesDir},
            {ImageCategory.Interop, SystemFilePaths.InteropImagesDir},
            {ImageCategory.ChannelStrip, SystemFilePaths.ChannelStripImagesDir},
            {ImageCategory.ModalDialog, SystemFilePaths.ModalDialogImagesDir},
            {ImageCategory.Events, SystemFilePaths.EventsImagesDir},
            {ImageCategory.IoSetupRedundancy, SystemFilePaths.IoSetupRedundancyImagesDir},
            {ImageCategory.Buttons, SystemFilePaths.ButtonsImagesDir},
            {ImageCategory.ExternalControl, SystemFilePaths.ExternalControlImagesDir},
        };

        /// <summary>
        /// Filled only by CreateImageCategory. It also serves as the lock object for all cache
        /// access.
        /// </summary>
        private static readonly Dictionary<ImageCategory, SolutionType> CategorySolutions = new Dictionary<ImageCategory, SolutionType>();

        /// <summary>
        /// The default string comparer is case-sensitive, so a file ending in ".PNG" fails the
        /// extension checks.
        /// </summary>
        private static readonly HashSet<string> AllowableExtns = new HashSet<string> { ".jpg", ".jpeg", ".gif", ".bmp", ".png" };

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live set, not a copy, so adding to it widens what AddBitmapFromFile and
        /// AddImagesFromSubDirs accept.
        /// </summary>
        [NotNull]
        public static HashSet<string> AllowedImageExtns => AllowableExtns;

        #endregion

        #region Methods
        /// <summary>
        /// Returns null, after tracing an error, when the category was never created or no image
        /// has the resulting key. With relative set, uri is joined to the category root. Otherwise
        /// it must equal the stored full path exactly, because the lookup does no path
        /// normalization.
        /// </summary>
        public static BitmapImage GetImage(ImageCategory category, string uri, bool relative = false)
        {
            BitmapImage bitmapImage = null;

            lock (CategorySolutions)
            {
                SolutionType solution;

                if (CategorySolutions.TryGetValue(category, out solution))
                {
                    if (relative)
                    {
                        if (category == ImageCategory.Eyeconix)
                        {
                            // Path.Combine returns its second argument alone when that argument is
                            // rooted. So "\Icons\a.png" would drop the root, while the trimmed
                            // "Icons\a.png" gives root\Icons\a.png.
                            uri = uri.TrimStart(new[] { '\\' }); //Removing leading root "\\" in case it exists
                        }
                        uri = Path.Combine(ImageCategoryToRootDir[category], uri); 
                    }
                    bitmapImage = solution.GetBitmapImageFromUri(uri);

                    if (bitmapImage == null)
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                            "GetImage: cannot find image for category {0}, URI {1}", category, uri);
                    }
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "GetImage: cannot find image cache for category {0}", category);
                }
            }

            return bitmapImage;
        }

        /// <summary>
        /// Never returns null. A category that was not created yields an empty dictionary, with no
        /// trace.
        /// </summary>
        [NotNull]
        public static Dictionary<string, BitmapImage> GetAllImagesForCategory(ImageCategory category)
        {
            lock (CategorySolutions)
            {
                SolutionType solution;

                if (CategorySolutions.TryGetValue(category, out solution))
                {
                    return solution.GetAllImages();
                }
            }

            return new Dictionary<string, BitmapImage>();
        }

        /// <summary>
        /// Repeat calls only log a warning. The store's root comes from ImageCategoryToRootDir.
        /// </summary>
        public static void CreateImageCategory(ImageCategory category)
        {
            lock (CategorySolutions)
            {
                if (!CategorySolutions.ContainsKey(category))
                {
                    CategorySolutions.Add(category, new SolutionType(category, ImageCategoryToRootDir[category]));
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                        "CreateImageCategory: category {0} already exists", category);
                }
            }
        }

        /// <summary>
        /// Loads the file at once. The category must already exist, or an error is traced and
        /// nothing is added. Exceptions from opening or decoding the file reach the caller, unlike
        /// in AddImagesFromSubDirs.
        /// </summary>
        public static void AddBitmapFromFile(ImageCategory category, string filepath)
        {
            PriroraAssert.Assert(AllowedImageExtns.Contains(Path.GetExtension(filepath)), "AddBitmapFromFile: unhandled file extension " + filepath);

            lock (CategorySolutions)
            {
                SolutionType solution = null;
                CategorySolutions.TryGetValue(category, out solution);
                if (solution != null)
                {
                    solution.AddImageUri(filepath);
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "AddBitmapFromFile: category {0} doesn't exist", category);
                }
            }
        }

        public static void AddImagesFromSubDirs(ImageCategory category, int recursiveDepth)
        {
            // The category is created before the directory check, so it stays registered, empty,
            // even when the throw below happens.
            CreateImageCategory(category);
            DirectoryInfo imageDir = new DirectoryInfo(ImageCategoryToRootDir[category]);
            if (!imageDir.Exists) { throw new InvalidOperationException("Image root directory '" + imageDir.FullName + "' does not exist."); }
            lock (CategorySolutions)
            {
                SolutionType solution;
                CategorySolutions.TryGetValue(category, out solution);
                // With depth 0 only the root's own files load. With depth 2 its children and
                // grandchildren load as well.
                RecursivelyAddSubdirImages(imageDir, solution, recursiveDepth);
            }
        }

        /// <summary>
        /// Visits subdirectories before the directory's own files. A negative depth behaves like 0.
        /// </summary>
        private static void RecursivelyAddSubdirImages(DirectoryInfo dir, SolutionType solution, int recursiveDepth)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                "RecursivelyAddSubdirImages called with \"{0}\"", dir.FullName);

            if (recursiveDepth > 0)
            {
                recursiveDepth--;

                foreach (DirectoryInfo subDir in dir.GetDirectories())
                {
                    RecursivelyAddSubdirImages(subDir, solution, recursiveDepth);
                }
            }

            AddImagesFromDir(solution, dir);
        }

        private static void AddImagesFromDir(SolutionType solution, DirectoryInfo dirInfo)
        {
            // The per-file catch lets one unreadable or undecodable file be traced while the
            // remaining files still load.
            foreach (FileInfo file in dirInfo.GetFiles().Where(f => AllowedImageExtns.Contains(f.Extension)))
            {
                try
                {
                    solution.AddImageUri(file.FullName);
                }
                catch (Exception ex)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        0,
                        "AddImagesFromDir threw {0}", ex);
                }
            }
        }

        #endregion

        #region Inner classes

        /// <summary>
        /// Holds one category's images keyed by full path. It has no locking of its own, so
        /// BitmapImageCache calls it only inside its lock.
        /// </summary>
        private class SolutionType
        {
            #region Fields

            private readonly ImageCategory _category;
            private readonly string _rootDir;
            private readonly Dictionary<string, BitmapImage> _uriToImageMap = new Dictionary<string, BitmapImage>();

            #endregion

            #region Construction and Creation

            public SolutionType(ImageCategory category, string rootDir)
            {
                _category = category;
                // Normalizing the root here lets AddImageUri compare full paths by prefix.
                _rootDir = Path.GetFullPath(rootDir);
            }

            #endregion

            #region Methods
            public void AddImageUri(string uri)
            {                
                // A relative path resolves against the process's current directory, and the
                // resolved form becomes the map key.
                uri = Path.GetFullPath(uri);

                // A path outside the root is traced and skipped, never loaded.
                if (uri.StartsWith(_rootDir))
                {
                    if (!_uriToImageMap.ContainsKey(uri))
                    {
                        BitmapImage bitmapImage = new BitmapImage();

                        // The stream is given to StreamSource and disposed once the image has
                        // been fully decoded at EndInit, so the file handle is released.
                        using (FileStream stream = new FileStream(uri, FileMode.Open, FileAccess.Read))
                        {
                            bitmapImage.BeginInit();
                            // IgnoreColorProfile skips any embedded colour profile while decoding.
                            bitmapImage.CreateOptions |= BitmapCreateOptions.IgnoreColorProfile;
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = stream;
                            bitmapImage.EndInit();
                        }

                        // Freezing makes the bitmap immutable, so the same instance can be used
                        // from any thread.
                        bitmapImage.Freeze();

                        _uriToImageMap.Add(uri, bitmapImage);
                    }
                    else
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                            "AddImageUri: image {0} already added", uri);
                    }
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "AddImageUri: images in category {0} must share same root dir", _category);
                }
            }

            public BitmapImage GetBitmapImageFromUri(string uri)
            {
                // The key must match exactly and case-sensitively. A missing key leaves image
                // null.
                _uriToImageMap.TryGetValue(uri, out BitmapImage image);
                return image;
            }

            public Dictionary<string, BitmapImage> GetAllImages()
            {
                // Returns a copy of the map, so callers can change it without altering the store.
                // The bitmaps themselves are shared.
                return new Dictionary<string, BitmapImage>(_uriToImageMap);
            }

            #endregion

        }

        /// <summary>
        /// Each value needs a root in ImageCategoryToRootDir before it can be created.
        /// </summary>
        public enum ImageCategory
        {
            Uncategorised = 0,
            Automation = 1,
            Eyeconix = 2,
            Fx = 3,
            IoSetup = 4,
            StatusBar = 5,
            ManualRouting = 6,
            Interop = 7,
            ChannelStrip = 8,
            ModalDialog = 9,
            Events = 10,
            IoSetupRedundancy = 11,
            Buttons = 12,
            ExternalControl = 13,
        }

        /// <summary>
        /// Chooses which Fx URI table the converters read. Unset, the default, matches no table.
        /// </summary>
        public enum FxImageType
        {
            Unset = 0,
            Icon,
            Banner,
            SmallScreenBanner,
            Meter,
            SmallScreenMeter,
        }

        /// <summary>
        /// Selects the background or foreground layer of a meter image.
        /// </summary>
        public enum FxImagePartType
        {
            Background = 0,
            Foreground
        }

        #endregion

    }
}
