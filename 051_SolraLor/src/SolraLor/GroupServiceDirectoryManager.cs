/*
 * Creates the Tagging command level and fills it with four tag subcommands that share one global
 * tags registry: CREATE, DELETE, LIST and TAG. Only TAG also gets the domains manager, because it
 * resolves domain names before tagging them. The field initializer creates the level before the
 * constructor adds commands, and callers reach it through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class GroupServiceDirectoryManager
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

        internal GroupServiceDirectoryManager(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
        {
            EmulatorTypeDirectoryManager emulatorTypeDirectoryManager = new EmulatorTypeDirectoryManager(tagsRegistry);
            Cmd.AddCmd(emulatorTypeDirectoryManager.SortStore);

            ReferenceSettingsDirectoryManager referenceSettingsDirectoryManager = new ReferenceSettingsDirectoryManager(tagsRegistry);
            Cmd.AddCmd(referenceSettingsDirectoryManager.ConnectToolbox);

            ServerEventArgsDirectoryManager serverEventArgsDirectoryManager = new ServerEventArgsDirectoryManager(tagsRegistry);
            Cmd.AddCmd(serverEventArgsDirectoryManager.ConnectToolbox);

            ActivityFactoryDirectoryManager activityFactoryDirectoryManager = new ActivityFactoryDirectoryManager(tagsRegistry, domainsManager);
            Cmd.AddCmd(activityFactoryDirectoryManager.BatchBuildServer);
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
