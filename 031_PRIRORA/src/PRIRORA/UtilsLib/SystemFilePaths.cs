/*
 * Works out where the current product keeps its files and builds every folder path from that. The
 * product layout is chosen once, when the type is first used, from the Options flags.
 * SetProductFileStructure can replace it later. Root folders depend on whether the process runs on
 * a console or a PC, and a company and product subfolder is added below them. Most path properties
 * are worked out again on each read, so they follow a later product change. Any path built on
 * ProductDirName throws while the structure is Unset or NotUsed.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using PRIRORA.Options;

namespace PRIRORA.UtilsLib
{
    public static class SystemFilePaths
    {
        /// <summary>
        /// NotUsed is value 0, the default for this enum. The static constructor never picks it,
        /// because when no flag matches it chooses Unset.
        /// </summary>
        public enum ProductFileStructure
        {
            NotUsed, // This enum value can be used a legacy application (i.e. it is not supposed to read data from filesystem)
            Unset, // This value can be used by libraries for file structures options that are configured later by the application/tool

            // Application products
            TempestLive,
            TempestBroadcast,

            // Tool products
            DanteController,
            NetworkIoUpdater,
            XlDeskFirmwareUpdater,
            Exercises,
            GroupSnoop,
            DanteDotNetTest,
        }

        #region Directory names

        /// <summary>
        /// SetProductFileStructure also matches these names as substrings. For example, any product
        /// string containing "L500" selects TempestLive.
        /// </summary>
        private const string LiveDirName = "L500";
        private const string BroadcastDirName = "TempestBroadcast";
        private const string DanteControllerDirName = "NetworkIOController";
        private const string NetworkIoUpdaterDirName = "NetworkIOUpdater";
        private const string XlDeskFirmwareUpdaterDirName = "XLDeskFirmwareUpdater";
        private const string ExercisesDirName = "Exercises";
        private const string GroupSnoopDirName = "GroupSnoop";
        private const string DanteDotNetTestDirName = "DanteDotNetTest";

        /// <summary>
        /// This folder sits under the product's application data folder (see ProjectDir), not under
        /// the user data folder.
        /// </summary>
        private const string ProjectDirName = "ShowfileBackup";
        private const string CompanyDirName = "PRIRORA";
        private const string TempDirName = "Temp";
        private const string BackgroundDirName = "Background";
        private const string UserTemplateProjectsDirName = "UserTemplateShowfiles";
        private const string UserProjectsDirName = "UserShowfiles";
        private const string SystemProjectsDirName = "PRIRORAShowfiles";
        private const string UserPresetsDirName = "UserPresets";
        private const string SystemPresetsDirName = "PRIRORAPresets";
        private const string UserImportExportDirName = "UserImportExport";
        private const string UserOfflineConfigDirName = "UserOfflineConfigFiles";
        #endregion

        public const string StateFileName = "PrjState.xml";
        public const string LegacyProjectMetadataFileName = "Clients.dat";
        public const string ProjectMetadataFileName = "Info.xml";
        public const string DefaultNotesFileName = "Notes.xml";
        public const string BgndDataDirName = "data";
        public const string PathPresetsDirName = "PathPresets";
        public const string FXPresetsDirName = "FXPresets";
        public const string FXRackPresetsDirName = "FXRackPresets";
        public const string CurrentLogFileDirName = "CurrentRun";
        /// <summary>
        /// ProjectSearchTerm and ProjectExtensionValid are both built on this suffix, so changing
        /// it changes both search and validation.
        /// </summary>
        public const string ProjectSuffix = ".show";
        public const string PresetSuffix = ".pre";
        public const string FXPresetSuffix = ".fxpre";
        public const string FXRackPresetSuffix = ".fxrackpre";
        public const string IniSuffix = ".ini";
        public const string ConfigSuffix = ".cfg";
        public const string CsvFileSuffix = ".csv";
        public const string HtmlFileSuffix = ".html";
        public const string HtmFileSuffix = ".htm";
        public const string LicenceFileSuffix = ".sslkey";
        public const string LicenceFileDirName = "LicenceFiles";

        private enum Platform
        {
            Console,
            Pc,
        }

        /// <summary>
        /// This is read again on every access, so every root-folder property follows
        /// ProcessUtil.IsOnAConsole at the moment it is read.
        /// </summary>
        private static Platform RunPlatform
        {
            get
            {
                if (ProcessUtil.IsOnAConsole)
                    return Platform.Console;
                else
                    return Platform.Pc;
            }
        }

        /// <summary>
        /// The flags are tested in this order and the first true one wins, so if the Live and
        /// Broadcast flags are both set the result is TempestLive. If none are set the result is
        /// Unset, and every path built on ProductDirName throws until SetProductFileStructure is
        /// called.
        /// </summary>
        static SystemFilePaths()
        {
            if (Options.Options.HasLiveFileStructure)
                CurrentProductFileStructure = ProductFileStructure.TempestLive;
            else if (Options.Options.HasBroadcastFileStructure)
                CurrentProductFileStructure = ProductFileStructure.TempestBroadcast;

            else if (Options.Options.HasDanteControllerFileStructure)
                CurrentProductFileStructure = ProductFileStructure.DanteController;
            else if (Options.Options.HasNetworkIoUpdaterFileStructure)
                CurrentProductFileStructure = ProductFileStructure.NetworkIoUpdater;
            else if (Options.Options.HasXlDeskFirmwareUpdaterFileStructure)
                CurrentProductFileStructure = ProductFileStructure.XlDeskFirmwareUpdater;
            else if (Options.Options.HasExercisesFileStructure)
                CurrentProductFileStructure = ProductFileStructure.Exercises;
            else if (Options.Options.HasGroupSnoopFileStructure)
                CurrentProductFileStructure = ProductFileStructure.GroupSnoop;
            else if (Options.Options.HasDanteDotNetTestFileStructure)
                CurrentProductFileStructure = ProductFileStructure.DanteDotNetTest;
            else
                CurrentProductFileStructure = ProductFileStructure.Unset;
        }

        private static ProductFileStructure _currentProductFileStructure;

        public static ProductFileStructure CurrentProductFileStructure
        {
            get { return _currentProductFileStructure; }
            // Only the static constructor and SetProductFileStructure assign this, so the layout
            // changes only through those two routes.
            private set { _currentProductFileStructure = value; }
        }

        /// <summary>
        /// False for both Unset and NotUsed. Callers can check this before reading path properties,
        /// which throw in those two states.
        /// </summary>
        public static bool ProductFileStructureKnown => (CurrentProductFileStructure != ProductFileStructure.Unset && CurrentProductFileStructure != ProductFileStructure.NotUsed);

        /// <summary>
        /// The tests use case-sensitive substring matches and run in this order, so the first hit
        /// wins. For example, "C:\ProgramData\PRIRORA\L500" gives TempestLive, and a string holding
        /// both "Exercises" and "GroupSnoop" gives Exercises. A string that matches nothing throws
        /// and leaves the current structure as it was.
        /// </summary>
        public static void SetProductFileStructure(string productString)
        {
            if (productString.Contains(LiveDirName) || productString.Contains("TempestLive"))
                CurrentProductFileStructure = ProductFileStructure.TempestLive;
            else if (productString.Contains(BroadcastDirName) || productString.Contains("SystemT"))
                CurrentProductFileStructure = ProductFileStructure.TempestBroadcast;
            else if (productString.Contains(DanteControllerDirName))
                CurrentProductFileStructure = ProductFileStructure.DanteController;
            else if (productString.Contains(NetworkIoUpdaterDirName))
                CurrentProductFileStructure = ProductFileStructure.NetworkIoUpdater;
            else if (productString.Contains(XlDeskFirmwareUpdaterDirName))
                CurrentProductFileStructure = ProductFileStructure.XlDeskFirmwareUpdater;
            else if (productString.Contains(ExercisesDirName))
                CurrentProductFileStructure = ProductFileStructure.Exercises;
            else if (productString.Contains(GroupSnoopDirName))
                CurrentProductFileStructure = ProductFileStructure.GroupSnoop;
            else if (productString.Contains(DanteDotNetTestDirName))
                CurrentProductFileStructure = ProductFileStructure.DanteDotNetTest;
            else
                throw new InvalidOperationException($"Cannot set product file structure from product string: \'{productString}\'");
        }

        /// <summary>
        /// On a PC, user data goes to the per-user local application data folder. On a console,
        /// user data and application data share the same D:\ root.
        /// </summary>
        private static string PcUserDataRootDir => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private static string ConsoleUserDataRootDir => @"D:\";

        private static string PcApplicationDataRootDir => @"C:\ProgramData";
        private static string ConsoleApplicationDataRootDir => @"D:\";

        private static string UserDataRootDir => RunPlatform == Platform.Pc ? PcUserDataRootDir : ConsoleUserDataRootDir;

        /// <summary>
        /// On a PC this gives C:\ProgramData, which is shared by all users, while UserDataRootDir
        /// is per user. On a console both give D:\.
        /// </summary>
        public static string ApplicationDataRootDir => RunPlatform == Platform.Pc ? PcApplicationDataRootDir : ConsoleApplicationDataRootDir;

        /// <summary>
        /// Maps the current structure to its data folder name. The default branch throws for Unset
        /// and NotUsed, and every property built on ProductSubDir passes that exception on.
        /// </summary>
        private static string ProductDirName
        {
            get
            {
                switch (CurrentProductFileStructure)
                {
                    case ProductFileStructure.TempestLive: return LiveDirName;
                    case ProductFileStructure.TempestBroadcast: return BroadcastDirName;
                    case ProductFileStructure.DanteController: return DanteControllerDirName;
                    case ProductFileStructure.NetworkIoUpdater: return NetworkIoUpdaterDirName;
                    case ProductFileStructure.XlDeskFirmwareUpdater: return XlDeskFirmwareUpdaterDirName;
                    case ProductFileStructure.Exercises: return ExercisesDirName;
                    case ProductFileStructure.GroupSnoop: return GroupSnoopDirName;
                    case ProductFileStructure.DanteDotNetTest: return DanteDotNetTestDirName;
                    default: throw new InvalidOperationException($"Unhandled current product file structure ({CurrentProductFileStructure}).");
                }
            }
        }

        /// <summary>
        /// Only the two application products differ from their data directory names, for example
        /// TempestLive exports under "PRIRORA\Live" while its data lives under "PRIRORA\L500".
        /// </summary>
        private static string ProductExportDirName
        {
            get
            {
                switch (CurrentProductFileStructure)
                {
                    case ProductFileStructure.TempestLive: return "Live";
                    case ProductFileStructure.TempestBroadcast: return "SystemT";
                    case ProductFileStructure.DanteController: return DanteControllerDirName;
                    case ProductFileStructure.NetworkIoUpdater: return NetworkIoUpdaterDirName;
                    case ProductFileStructure.XlDeskFirmwareUpdater: return XlDeskFirmwareUpdaterDirName;
                    case ProductFileStructure.Exercises: return ExercisesDirName;
                    case ProductFileStructure.GroupSnoop: return GroupSnoopDirName;
                    case ProductFileStructure.DanteDotNetTest: return DanteDotNetTestDirName;
                    default: throw new InvalidOperationException($"Unhandled current product file structure ({CurrentProductFileStructure}).");
                }
            }
        }

        /// <summary>
        /// Relative path, for example "PRIRORA\L500" for TempestLive.
        /// </summary>
        private static string ProductSubDir => Path.Combine(CompanyDirName, ProductDirName);
        /// <summary>
        /// For TempestLive this is C:\ProgramData\PRIRORA\L500 on a PC and D:\PRIRORA\L500 on a
        /// console.
        /// </summary>
        public static string ProductApplicationDataDir => Path.Combine(ApplicationDataRootDir, ProductSubDir);
        public static string ProductUserDataDir => Path.Combine(UserDataRootDir, ProductSubDir);
        /// <summary>
        /// This path has no root, so callers must combine it with a base of their own. TempestLive
        /// gives "PRIRORA\Live".
        /// </summary>
        public static string ProductExportRootDirName => Path.Combine(CompanyDirName, ProductExportDirName);

        public static string FilePathIllegalChars => "@";

        /// <summary>
        /// Returns a fixed Program Files path whatever RunPlatform reports. Only TempestLive and
        /// TempestBroadcast have one, and every other structure throws.
        /// </summary>
        public static string ConsoleApplicationInstallRootDir
        {
            get
            {
                if (CurrentProductFileStructure == ProductFileStructure.TempestLive)
                    return @"C:\Program Files\PRIRORA\TempestLive\";

                if (CurrentProductFileStructure == ProductFileStructure.TempestBroadcast)
                    return @"C:\Program Files\PRIRORA\TempestBroadcast\";

                throw new InvalidOperationException("No install directory defined for this product.");
            }
        }

        /// <summary>
        /// For TempestLive on a PC this gives C:\ProgramData\PRIRORA\L500\ShowfileBackup. The Temp
        /// and Background folders below sit inside it.
        /// </summary>
        public static string ProjectDir => Path.Combine(ProductApplicationDataDir, ProjectDirName);
        public static string ProjectTempDir => Path.Combine(ProjectDir, TempDirName);
        public static string ProjectBackgroundDir => Path.Combine(ProjectDir, BackgroundDirName);
        public static string ProjectSearchTerm => "*" + ProjectSuffix;
        /// <summary>
        /// "*pre" matches ".pre", ".fxpre" and ".fxrackpre", because each of them ends in "pre". It
        /// also matches any name ending in "pre" with no dot at all.
        /// </summary>
        public static string PresetSearchTerm => "*pre";

        public static string ProjectFileNameIllegalChars => FilePathIllegalChars;
        /// <summary>
        /// Preset names forbid "@" and also ".", so "A.B" passes as a project name but is rejected
        /// as a preset name.
        /// </summary>
        public static string PresetFileNameIllegalChars => FilePathIllegalChars + ".";



        /// <summary>
        /// EndsWith with one string argument is case-sensitive here, so "x.show" passes and
        /// "x.SHOW" fails.
        /// </summary>
        public static bool ProjectExtensionValid(string path)
        {
            return path.EndsWith(ProjectSuffix);
        }

        /// <summary>
        /// Accepts any of the three preset suffixes. For example, "a.fxrackpre" passes through the
        /// third test.
        /// </summary>
        public static bool PresetExtensionValid(string path)
        {
            return path.EndsWith(PresetSuffix) || path.EndsWith(FXPresetSuffix) || path.EndsWith(FXRackPresetSuffix);
        }

        public static bool FileExtensionValid(string path)
        {
            return PresetExtensionValid(path) || ProjectExtensionValid(path);
        }

        /// <summary>
        /// The ini, config, log and licence folders all sit under the shared application data
        /// folder, not the per-user one.
        /// </summary>
        public static string IniFileDir => Path.Combine(ProductApplicationDataDir, "IniFiles");
        public static string ConfigFileDir => Path.Combine(ProductApplicationDataDir, "ConfigFiles");

        public static string BaseLogFileDir => Path.Combine(ProductApplicationDataDir, "LogFiles");
        public static string LicenceFileDir => Path.Combine(ProductApplicationDataDir, LicenceFileDirName);
        /// <summary>
        /// For example, C:\ProgramData\PRIRORA\L500\LogFiles\CurrentRun for TempestLive on a PC.
        /// </summary>
        public static string CurrentLogFileDir => Path.Combine(BaseLogFileDir, CurrentLogFileDirName);

        public static string EyeconixDir
        {
            get
            {
                // Only TempestBroadcast looks inside the Images folder, and its path carries a
                // trailing separator. Every other structure, including Unset, reads "Eyeconix"
                // directly under the executable folder, so this property does not throw for Unset.
                string subFolder = CurrentProductFileStructure == ProductFileStructure.TempestBroadcast ? @"Images\Eyeconix\" : "Eyeconix";

                return Path.Combine(ProcessUtil.ExecutableDirectory, subFolder);
            }
        }

        /// <summary>
        /// These image folders are relative to the executable folder only, so they do not depend on
        /// the product structure or the platform and never throw.
        /// </summary>
        public static string FxImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\FX");
        public static string AutomationImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\Automation");
        public static string UncategorisedImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, "Images");
        public static string IoSetupImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\IoSetup");
        public static string StatusBarImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\StatusBar");
        public static string ManualRoutingImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\ManualRouting");
        public static string InteropImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\Interop");
        public static string ChannelStripImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\ChannelStrip");
        public static string ModalDialogImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\ModalDialog");
        public static string EventsImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\Events");
        public static string IoSetupRedundancyImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\IoSetupRedundancy");
        public static string ButtonsImagesDir => Path.Combine(ProcessUtil.ExecutableDirectory, @"Images\Buttons");
        /// <summary>
        /// System projects and presets are read from next to the executable. The user copies live
        /// under ProductUserDataDir, so the user copies need a known product structure and the
        /// system copies do not.
        /// </summary>
        public static string SystemProjectsDir => Path.Combine(ProcessUtil.ExecutableDirectory, SystemProjectsDirName);
        public static string UserProjectsDir => Path.Combine(ProductUserDataDir, UserProjectsDirName);
        public static string UserTemplateProjectsDir => Path.Combine(ProductUserDataDir, UserTemplateProjectsDirName);
        public static string SystemPresetsDir => Path.Combine(ProcessUtil.ExecutableDirectory, SystemPresetsDirName);
        public static string UserPresetsDir => Path.Combine(ProductUserDataDir, UserPresetsDirName);
        public static string UserConfigImportExportDir => Path.Combine(ProductUserDataDir, UserImportExportDirName);
        public static string UserOfflineConfigDir => Path.Combine(ProductUserDataDir, UserOfflineConfigDirName);

        /// <summary>
        /// Verify that structure of directories match to provided path string args.
        /// Create directories when the structure is missing.
        /// </summary>
        /// <param name="path">Root directory</param>
        /// <param name="path2">Name of first-level child directory</param>
        /// <param name="path3">Name of second-level child directory</param>
        /// <param name="path4">Name of third-level child directory</param>
        /// <returns>Return null, when creation directory is failed.<br/>
        /// Return verified DirectoryInfo structure.</returns>
        public static DirectoryInfo CheckCreateDataDir(string path, string path2 = null, string path3 = null, string path4 = null)
        {
            try
            {
                // Path.Combine skips the empty strings that stand in for missing parts, so
                // ("C:\A", "B") gives C:\A\B. A later part that is rooted drops the parts before
                // it.
                var dir = new DirectoryInfo(Path.Combine(path, path2 ?? "", path3 ?? "", path4 ?? ""));
                if (!dir.Exists)
                {
                    // DirectoryInfo.Create also creates any missing parent folders, so one call
                    // builds the whole chain. It does nothing if the folder appeared after the
                    // Exists check.
                    dir.Create();
                }

                return dir;
            }
            catch (Exception e)
            {
                // Any failure, such as a null root path or denied access, is written to the
                // console and not rethrown. Callers must therefore check for a null result.
                Console.WriteLine("CheckCreateDataDir FAILED creating directory from path:\"{0}\" path2:\"{1}\" path3:\"{2}\" path4:\"{3}\" {4}",
                    path, path2, path3, path4, e);
            }

            return null;
        }
    }
}
