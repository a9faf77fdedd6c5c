using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Facts about the running process and its machine, and the development settings kept in
    /// ConfigFiles\ProcessUtil.cfg (see Utils.GlobalSettingsFile). The settings file is used only once the
    /// product file structure is known; until then the settings keep their defaults.
    /// </summary>
    public static class ProcessUtil
    {
        private static readonly object sm_Lock = new object();
        private static GlobalSettings sm_GlobalSettings;
        private static bool? sm_IsOnAConsole;

        /// <summary>
        /// Whether an exception caught at a thread's top level is rethrown (ending the process)
        /// rather than only logged. Off: the programs log and carry on.
        /// </summary>
        public static bool UnhandledExceptionsTerminateProcess => false;

        /// <summary>
        /// Development builds (DEBUG) run with the development aids: telnet console, full exception
        /// texts in logs and faults.
        /// </summary>
        public static bool IsInDevelopmentMode
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        /// <summary>
        /// Build types that name log files (e.g. "...Debug.log").
        /// </summary>
        public static string[] BuildTypes => new[] { "Debug", "Release" };

        /// <summary>
        /// The folder of the running program (of the entry assembly; the application base
        /// folder where there is none, e.g. in a test host's AppDomain).
        /// </summary>
        public static string ExecutableDirectory
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry != null && !string.IsNullOrEmpty(entry.Location))
                    return Path.GetDirectoryName(entry.Location);
                return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
        }

        /// <summary>
        /// The program's file name without extension.
        /// </summary>
        public static string ExecutableName
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry != null && !string.IsNullOrEmpty(entry.Location))
                    return Path.GetFileNameWithoutExtension(entry.Location);
                return Process.GetCurrentProcess().ProcessName;
            }
        }

        public static FileVersionInfo ExecutableVersionInfo
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? typeof(ProcessUtil).Assembly;
                return FileVersionInfo.GetVersionInfo(entry.Location);
            }
        }

        public static string MachineName => Environment.MachineName;

        public static OperatingSystem OSVersion => Environment.OSVersion;

        public static int GetProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// True on a console: its Windows is an Embedded edition (read once from the registry;
        /// false where it cannot be read).
        /// </summary>
        public static bool IsOnAConsole
        {
            get
            {
                if (!sm_IsOnAConsole.HasValue)
                {
                    try
                    {
                        var productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", null) as string;
                        sm_IsOnAConsole = productName != null && productName.Contains("Embedded");
                    }
                    catch (Exception)
                    {
                        sm_IsOnAConsole = false;
                    }
                }
                return sm_IsOnAConsole.Value;
            }
        }

        /// <summary>
        /// Development setting: behave as on a console on a PC.
        /// </summary>
        public static bool PretendOnAConsole => GlobalSettings.PretendOnAConsole;

        /// <summary>
        /// Console screens are touch screens.
        /// </summary>
        public static bool ShouldHandleTouchEvents => IsOnAConsole || PretendOnAConsole;

        /// <summary>
        /// Only a console has the embedded network hardware (the DSP adapter).
        /// </summary>
        public static bool HasEmbeddedNetworkHardware => IsOnAConsole;

        public static bool ApplicationIsShuttingDown => LifetimeManagement.ApplicationIsShuttingDown;

        /// <summary>
        /// Settings files need the product's data folders, so a known product file structure.
        /// </summary>
        public static bool SupportsGlobalSettingsFiles => SystemFilePaths.ProductFileStructureKnown;

        /// <summary>
        /// Writes the current development settings to <paramref name="filePath"/>, or to the
        /// standard file when it is null; false on failure.
        /// </summary>
        public static bool WriteGlobalSettingsToConfigurationFile(string filePath)
        {
            if (!SupportsGlobalSettingsFiles) return false;
            return filePath == null
                ? Utils.GlobalSettingsFile.SaveGlobalSettings(GlobalSettings)
                : Utils.GlobalSettingsFile.SaveGlobalSettings(GlobalSettings, filePath);
        }

        private static GlobalSettings GlobalSettings
        {
            get
            {
                lock (sm_Lock)
                {
                    if (sm_GlobalSettings == null)
                    {
                        if (!SupportsGlobalSettingsFiles) return new GlobalSettings();
                        sm_GlobalSettings = Utils.GlobalSettingsFile.LoadGlobalSettings() ?? new GlobalSettings();
                    }
                    return sm_GlobalSettings;
                }
            }
        }
    }
}
