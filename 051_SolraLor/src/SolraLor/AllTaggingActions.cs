/*
 * Collects the tag commands under one "Tagging" command level. The constructor builds the create,
 * delete, list and tag command objects, all sharing one tags registry, and adds the command each
 * one exposes to that level. Only the tag command also receives the domains manager.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class AllTaggingActions
    {
        private readonly CmdLevel m_cmdLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

        internal AllTaggingActions(GlobalTagsRegistry globalTagsFactory, DomainsManager domainsManager)
        {
            var createTagCommand = new CreateTagCommand(globalTagsFactory);
            Cmd.AddCmd(createTagCommand.CREATE_CMD);

            var deleteTagCommand = new DeleteTagCommand(globalTagsFactory);
            Cmd.AddCmd(deleteTagCommand.DELETE_CMD);
  
            var globalTagWizard = new GlobalTagWizard(globalTagsFactory);
            Cmd.AddCmd(globalTagWizard.LIST_CMD);

            var taggingActions = new TaggingActions(globalTagsFactory, domainsManager);
            Cmd.AddCmd(taggingActions.ADD_CMD);
        }

        internal CmdLevel Cmd
        {
            get { return m_cmdLevel; }
        }
    }
}
