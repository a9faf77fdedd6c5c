/*
 * Creates the Permission command level and registers three permission subcommands under it, ADD,
 * REMove and SHOW, each built with the same domains manager and permissions manager. The field
 * initializer creates the level before the constructor runs, so it already exists when the
 * commands are added, and callers get the filled level through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class DirectoryLayoutDirectoryManager
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal DirectoryLayoutDirectoryManager(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            PaneEditorDirectoryManager paneEditorDirectoryManager = new PaneEditorDirectoryManager(domainsManager, permissionsManager);
            Cmd.AddCmd(paneEditorDirectoryManager.ConnectToolbox);

            EditorSetDirectoryManager editorSetDirectoryManager = new EditorSetDirectoryManager(domainsManager, permissionsManager);
            Cmd.AddCmd(editorSetDirectoryManager.ConnectToolbox);

            AssemblyManagerDirectoryManager assemblyManagerDirectoryManager = new AssemblyManagerDirectoryManager(domainsManager, permissionsManager);
            Cmd.AddCmd(assemblyManagerDirectoryManager.ConnectToolbox);
        }

        internal CmdLevel Cmd
        {
            get
            {
                return cmdLevel;
            }
        }
    }
}
