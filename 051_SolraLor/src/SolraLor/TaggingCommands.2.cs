/*
 * Groups the CREATE, DELETE, LIST and TAG tag commands under one "Tagging" command level, all
 * sharing one global tags registry. TAG also receives the domains manager so it can resolve the
 * domain names it tags.
 */
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class TaggingCommands
    {
        /// <summary>
        /// The level is created in the field initializer, before the constructor body runs, so Cmd
        /// can accept each AddCmd call.
        /// </summary>
        [NotNull] private readonly CmdLevel cmdLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

        internal TaggingCommands([NotNull] GlobalTagsRegistry tagsRegistry, [NotNull] DomainsManager domainsManager)
        {
            CreateTagCommand createCommand = new CreateTagCommand(tagsRegistry);
            Cmd.AddCmd(createCommand.Command);

            DeleteTagCommand deleteCommand = new DeleteTagCommand(tagsRegistry);
            Cmd.AddCmd(deleteCommand.Command);

            ListTagsCommand listCommand = new ListTagsCommand(tagsRegistry);
            Cmd.AddCmd(listCommand.Command);

            TagDomainsCommand tagCommand = new TagDomainsCommand(tagsRegistry, domainsManager);
            Cmd.AddCmd(tagCommand.Command);
        }

        [NotNull]
        internal CmdLevel Cmd => cmdLevel;
    }
}
