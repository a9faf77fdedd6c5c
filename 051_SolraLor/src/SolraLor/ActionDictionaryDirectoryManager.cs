/*
 * Groups three logical-device commands under one "Logicals" command level. The constructor builds
 * a manager for each command and gives it the shared registries it needs. It then adds that
 * manager's command to the level, which callers reach through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor {
    internal class ActionDictionaryDirectoryManager {
        readonly CmdLevel commands = new CmdLevel("Logicals", "Interact with logical devices.");


        /// <summary>
        /// The same logicals registry goes to all three managers, so a device added by BUILD is
        /// what LIST shows and DESTROY removes.
        /// </summary>
        internal ActionDictionaryDirectoryManager(LogicalDevicesRegistry logicalsRegistry, DomainsManager domainsManager, GlobalTagsRegistry tagsRegistry) {
            SymbolDirectoryManager buildMenu = new SymbolDirectoryManager(logicalsRegistry, domainsManager);
            Cmd.AddCmd(buildMenu.DisconnectEditor);

            LineDesignerDirectoryManager csvModal = new LineDesignerDirectoryManager(logicalsRegistry, tagsRegistry);
            Cmd.AddCmd(csvModal.SortStore);

            ProjectLayoutDirectoryManager importProject = new ProjectLayoutDirectoryManager(logicalsRegistry);
            Cmd.AddCmd(importProject.ConnectToolbox);
        }
        internal CmdLevel Cmd => commands;
    }
}
