/*
 * Builds and returns a "ProcessUtil" command level that always contains the Show command for
 * ProcessUtil's properties.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.Diagnostics.Environmental
{
    public static class CommandsBuilder
    {
        public static CmdBase Build()
        {
            var root = new CmdLevel("ProcessUtil", "Commands that interrogate environmental settings such as those of ProcessUtil.");
            root.AddCmd(new global::Diagnostics.Cmd_ShowProcessUtilProperties().Cmd);
            // Without global settings file support, the Write command is left out, so the level
            // then holds Show alone.
            if (UtilsLib.ProcessUtil.SupportsGlobalSettingsFiles)
                root.AddCmd(new global::Diagnostics.Cmd_WriteGlobalSettingsToFile().Cmd);
            return root;
        }
    }
}
