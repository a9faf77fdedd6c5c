using System;
using System.IO;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using FileStorageGenericStorageFileStorage = PRIRORA.GenericFunctionLib.FileStorageGenericStorage.FileStorage;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// The UserStorageGenericStorage class is a generic class that uses a file storage mechanism
    /// which stores settings between sessions. You use this storage type for function settings that
    /// are generally stored on a per user, per machine basis.
    /// </summary>
    public class UserStorageGenericStorage: FileStorageGenericStorage {
        /// <summary>
        /// Created in the static constructor before anything else runs there, because the directory
        /// error handling below logs through it.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource;

        /// <summary>
        /// The file storage that holds values until SaveValuesToFile() is called
        /// </summary>
        private static readonly FileStorageGenericStorageFileStorage FileStorage;

        /// <summary>
        /// Each instance adds itself to the shared per-user file, so every UserStorage function is
        /// saved to and loaded from the same file.
        /// </summary>
        public UserStorageGenericStorage(GenericFunction genericFunction)
			: base(genericFunction) {
            FileStorage.Add(this);
		}

		static UserStorageGenericStorage() {
			TraceSource = new SeverityTraceSource("UserStorageGenericStorage", SourceLevels.Information);

            // The USGS LOAD and SAVE commands are registered once per process, when the type is
            // first used.
            RegisterCommands();

            // A failure is only logged, so the storage is still created. Reads and writes of the
            // file may then fail later.
            try {
                Directory.CreateDirectory(SystemFilePaths.ProductUserDataDir);
            } catch(Exception ex) {
                TraceSource.TraceEvent(TraceEventType.Error, "Unable to create product user data directory with {0}",
                                       ex);
            }

            // The file is named after the executable. For example, an executable "App" gives
            // "AppUserStorage.cfg" in the per-user hidden data directory.
            FileStorage = new FileStorageGenericStorageFileStorage(
                new SeverityTraceSource("UserStorageGenericStorage.FileStorage", SourceLevels.Information),
                Path.Combine(SystemFilePaths.ProductUserDataDir, PRIRORA.UtilsLib.ProcessUtil.ExecutableName + "UserStorage" + ".cfg"));
		}

        private static void RegisterCommands() {
            CmdLevel commandLevel = new CmdLevel("USGS", "User Storage Generic Storage");
            commandLevel.AddCmd(new Cmd("LOAD", "Loads all settings associated with USGS", LoadCommand));
            commandLevel.AddCmd(new Cmd("SAVE", "Saves all settings associated with USGS", SaveCommand));
            Singleton<Interp>.Instance.AddCmd(commandLevel);
        }

        protected override FileStorageGenericStorageFileStorage GetFileStorage() {
            return FileStorage;
        }

		/// <summary>
		/// Loading is not automatic, so a caller or the LOAD command must trigger it.
		/// </summary>
		public static void LoadValuesFromFile() {
			FileStorage.LoadValuesFromFile();
		}

		#region Interpreter commands
		private static void LoadCommand() {
			FileStorage.LoadValuesFromFile();
		}

		private static void SaveCommand() {
			FileStorage.SaveValuesToFile();
		}
		#endregion Interpreter commands
	}
}
