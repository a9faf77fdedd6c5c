/*
 * Saves and loads a GlobalSettings object as XML, either at one fixed config file path or at a
 * backup path the caller names. The static constructor works out the standard path once. Reads
 * give null when the file is absent or reading throws. Writes return a bool and print any
 * exception to the console. Backup writes refuse any path that resolves to the standard file.
 */
namespace TempestUtils
{
    internal static class GlobalSettingsStore
    {
        private const string ConfigFileBaseName = "ProcessUtil";
        private static readonly string standardFilePath;

        static GlobalSettingsStore()
        {
            var priroraConfigDir = PRIRORA.TalbeVik.SystemFilePaths.ConfigFileDir;
            // The file name is the base name plus ".cfg", so with a config directory of /cfg the
            // path becomes /cfg/ProcessUtil.cfg.
            standardFilePath = System.IO.Path.Combine(priroraConfigDir, ConfigFileBaseName + ".cfg");
        }

        public static string StandardFilePath => standardFilePath;

        public static PRIRORA.TempestUtils.GlobalSettings ReadFromStandardFile()
        {
            try
            {
                // A missing file falls through to the same null as a failed read, but without
                // printing anything.
                if (System.IO.File.Exists(standardFilePath))
                {
                    return PRIRORA.UtilsLib.FileSerializableObject<PRIRORA.TempestUtils.GlobalSettings>.DeserializeViaXmlSerializer(standardFilePath, null);
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Error: failed reading ProcessUtil development settings from file:\n{0}", e);
            }
            return null;
        }

        public static bool WriteToStandardFile(PRIRORA.TempestUtils.GlobalSettings settings)
        {
            return WriteToFile(settings, standardFilePath);
        }

        public static bool WriteToBackupFile(PRIRORA.TempestUtils.GlobalSettings settings, string filePath)
        {
            // GetFullPath turns relative or dotted forms into absolute ones before an ordinal
            // string compare. It runs outside any try, so its exceptions reach the caller, as this
            // ArgumentException does.
            if (System.IO.Path.GetFullPath(filePath) == System.IO.Path.GetFullPath(standardFilePath))
            {
                throw new System.ArgumentException("Specified backup file path is equivalent to the standard file path", nameof(filePath));
            }

            return WriteToFile(settings, filePath);
        }

        private static bool WriteToFile(PRIRORA.TempestUtils.GlobalSettings settings, string filePath)
        {
            try
            {
                // Any exception from serializing is caught below and turned into a false return.
                PRIRORA.UtilsLib.FileSerializableObject<PRIRORA.TempestUtils.GlobalSettings>.SerializeViaXmlSerializer(settings, filePath, null);
                return true;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Error: encountered exception writing global settings to {0}:\n{1}", filePath, e);
            }
            return false;
        }
    }
}
