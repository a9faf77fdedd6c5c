/*
 * Builds a "Write" command whose handler saves ProcessUtil's global settings to an optional file
 * path and prints whether the write succeeded.
 */
using PRIRORA.CmdInterp;
using System;

namespace TempestUtils
{
    internal sealed class WriteSettingsCommand
    {
        private const string FilePathArgumentName = "filePath";

        public WriteSettingsCommand()
        {
        }

        /// <summary>
        /// Each read of this property builds a new Cmd object.
        /// </summary>
        public CmdBase Command =>
            new Cmd("Write",
                    string.Format("Writes configurable properties of {0}", typeof(PRIRORA.TempestUtils.ProcessUtil)),
                    Execute,
                    new OptionalArgument(FilePathArgumentName, "Optional path of the file to write to; omit to create/overwrite the standard config file."));

        private static void Execute(UserArgumentValues args)
        {
            // If the argument was not given, filePath is set to null, which the success message
            // below reports as the standard location.
            if (!args.GetValueForArgument(FilePathArgumentName, out string filePath))
            {
                filePath = null;
            }

            // The bool result picks the message below, so failures are reported on the console
            // only and are not thrown.
            if (PRIRORA.TempestUtils.ProcessUtil.WriteGlobalSettingsToConfigurationFile(filePath))
            {
                System.Console.WriteLine("Successfully wrote global settings to file at {0}.", (object)(filePath ?? "standard location"));
            }
            else
            {
                System.Console.WriteLine("ERROR: failed to write global settings to file.");
            }
        }
    }
}
