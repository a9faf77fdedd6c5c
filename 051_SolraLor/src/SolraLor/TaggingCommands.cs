/*
 * Gathers the CREATE, DELETE, LIST and TAG commands under a "Tagging" command level. Every command
 * shares the one global tags registry, and the constructor adds each command's Cmd to the level
 * that the Cmd property exposes.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class TaggingCommands
    {
        #region Fields
        /// <summary>
        /// The field initializer runs before the constructor body, so the level exists when
        /// commands are added through Cmd.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("Tagging", "Interact with metadata tags.");
        #endregion

        internal TaggingCommands(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
        {
            var createTagCommand = new CreateTagCommand(tagsRegistry);
            Cmd.AddCmd(createTagCommand.Command);

            var deleteTagCommand = new DeleteTagCommand(tagsRegistry);
            Cmd.AddCmd(deleteTagCommand.Command);

            var listTagsCommand = new ListTagsCommand(tagsRegistry);
            Cmd.AddCmd(listTagsCommand.Command);

            // TAG is the only command here that also needs the domains manager.
            var tagDomainsCommand = new TagDomainsCommand(tagsRegistry, domainsManager);
            Cmd.AddCmd(tagDomainsCommand.Command);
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
