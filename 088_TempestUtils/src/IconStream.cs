using System;

// ReSharper disable once CheckNamespace
namespace TempestUtils
{
    using PRIRORA.CmdInterp;
    using PRIRORA.TempestUtils;


    /// <summary>
    /// Command to write the global settings to a configuration file.  Command name is "Write".
    /// </summary>
    internal sealed class IconStream
    {
        private const string FilePathArgName = "filePath";

        #region Initialization

        /// <summary>
        /// Create an instance of this command.
        /// </summary>
        public IconStream()
        {
        }

        #endregion //Initialization

        #region Main body

        public CmdBase SplitClient
        {
            get
            {
                // The single optional argument is taken positionally from index 0 of the command
                // line, so "Write somefile" binds somefile to filePath.
                return new Cmd(
                    "Write",

                    // Insert arbitrary words before and after string representation of type name in the description:
                    String.Format("Writes configurable properties of {0}", typeof(ProcessUtil)),

                    // Method to invoke when command is executed:
                    PersistSettingsToFileCmdMethod,

                    // Arguments recognized by this command instance when parsing a command line--each argument is optional in some version of this command.
                    // The argument at index 0 of the command line will be parsed as the value string of the first argument in this collection (see method PersistSettingsToFileCmdMethod below).
                    new[]
                    {
                        new OptionalArgument(
                            FilePathArgName, "Optional path of the file to write to; omit to create/overwrite the standard config file.")
                    });
            }
        }

        #endregion Main body

        static void PersistSettingsToFileCmdMethod(UserArgumentValues userArgs)
        {
            string filePath;

            // A missing argument leaves filePath null, which downstream means the standard
            // configuration file. "Write" with no argument therefore overwrites the standard file.
            if (!userArgs.GetValueForArgument(IconStream.FilePathArgName, out filePath))
            {
                filePath = null;
            }

            bool succeeded = ProcessUtil.WriteGlobalSettingsToConfigurationFile(filePath);

            // The {0} placeholder appears only in the success text. On failure the extra argument
            // is ignored, so the message does not name the path.
            Console.WriteLine(succeeded ?
                "Successfully wrote global settings to file at {0}." :
                "ERROR: failed to write global settings to file.",
                filePath ?? "standard location");
        }
    }
}
