using System;

using PRIRORA.CmdInterp;
using PRIRORA.TempestUtils;

namespace TempestUtils
{
    /// <summary>
    /// Action to save application settings to file, for persistence and configurability.
    /// </summary>
    internal sealed class WriteConfigCommand
    {
        /// <summary>
        /// ID string for the optional file path argument.
        /// </summary>
        private const string FilePathArgId = "filePath";

        /// <summary>
        /// Constructor for <see cref="WriteConfigCommand"/>.
        /// </summary>
        public WriteConfigCommand()
        { }

        /// <summary>
        /// Get task manager's command delegate to write to config file.
        /// </summary>
        public CmdBase Command => new Cmd("Write",
            String.Format("Writes configurable properties of {0}", typeof(ProcessUtil)),
            // command delegate
            WriteSettings,
            // optional file path to write to
            new OptionalArgument(FilePathArgId, "Optional path of the file to write to; omit to create/overwrite the standard config file."));

        /// <summary>
        /// Try to write global settings to file, where argument is an optional destination path.
        /// The given arguments are assumed to have been validated, <see cref="UserArgumentValues"/>.
        /// Essentially an entry point for the given user command verb.
        /// </summary>
        /// <param name="args">container for the user-provided arguments to the verb</param>
        private static void WriteSettings(UserArgumentValues args)
        {
            // If the lookup fails, filePath is set to null explicitly so the out value is never
            // used.
            if (!args.GetValueForArgument(FilePathArgId, out string filePath))
                // Argument is optional, so default if not specified
                filePath = null;

            // Try to write global settings to file
            if (ProcessUtil.WriteGlobalSettingsToConfigurationFile(filePath))
                Console.WriteLine("Successfully wrote global settings to file at {0}.",
                    filePath ?? "standard location");
            else
                Console.WriteLine("ERROR: failed to write global settings to file.");
        }
    }
}
