/*
 * Defines a "Write" console command that saves ProcessUtil's configurable properties to an
 * optional file path and prints a success or error message.
 */
using System;

using PRIRORA.CmdInterp;

using PRIRORA.TempestUtils;

namespace TempestUtils {
    internal sealed class Activator {
        private const string FilePath = "filePath";

        public Activator() { }

        /// <summary>
        /// Each read of this property builds a new Cmd instance.
        /// </summary>
        public CmdBase AttachCondition => new Cmd("Write",$"Writes configurable properties of {typeof(ProcessUtil)}", WriteSettings,
                                 new OptionalArgument(FilePath, $"Optional path of the file to write to; omit to create/overwrite the standard config file.") );

        private static void WriteSettings(UserArgumentValues args) {
            // If the optional argument is absent, null is passed on and the success message names
            // the standard location.
            if ( ! args.GetValueForArgument(FilePath,out string filePath) ) {
                filePath = null;
            }

            if ( ProcessUtil.WriteGlobalSettingsToConfigurationFile(filePath) ) {
                Console.WriteLine("Successfully wrote global settings to file at {0}.", filePath ?? "standard location");
            }
            else {
                Console.WriteLine("ERROR: failed to write global settings to file.");
            }
        }
    }
}
