using System;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    /// <summary>
    ///     This command is useful for programmatically determining what log levels are configured for each component, along
    ///     with other global settings.
    ///     It can also be used as a boilerplate for configurable options to get started with.
    /// </summary>
    internal sealed class Cmd_WriteGlobalSettingsToFile
    {
        private const string FilePathArgument = "filePath";

        public CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "Write",
                    string.Format("Writes configurable properties of {0}", typeof(ProcessUtil)),
                    Execute,
                    new OptionalArgument(FilePathArgument, "Optional path of the file to write to; omit to create/overwrite the standard config file."));
            }
        }

        private static void Execute(UserArgumentValues args)
        {
            string filePath;
            // A missing argument becomes null, which makes ProcessUtil write to its standard
            // config file.
            if (!args.GetValueForArgument(FilePathArgument, out filePath))
                filePath = null;

            var result = ProcessUtil.WriteGlobalSettingsToConfigurationFile(filePath);

            Console.WriteLine(result
                ? "Successfully wrote global settings to file at {0}."
                : "ERROR: failed to write global settings to file.",
                filePath ?? "standard location");
        }
    }
}
