/*
 * Builds the Tagging command level and adds the CREATE, DELETE, LIST and TAG commands to it. Each
 * command is built on the same GlobalTagsRegistry, and TAG also receives the DomainsManager; the
 * finished level is exposed through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Command level holding the tagging commands.
    /// </summary>
    internal class MenuItemSiteActivityQueue
    {
        internal CmdLevel Cmd
            => cmdLevel;
        internal MenuItemSiteActivityQueue ( GlobalTagsRegistry tagsRegistry , DomainsManager domainsManager )
        {
            var entityEventArgsStore = new ComponentEventArgsActivityQueue(tagsRegistry);
            this.cmdLevel.AddCmd ( entityEventArgsStore.FreeCondition );

            var toolbox = new ToolboxActivityQueue(tagsRegistry);
            this.cmdLevel.AddCmd ( toolbox.BuildAssistant );

            var pathInfo = new PathInfoActivityQueue(tagsRegistry);
            this.cmdLevel.AddCmd ( pathInfo.BuildAssistant );

            var link = new PluginServiceActivityQueue ( tagsRegistry , domainsManager );
            this.cmdLevel.AddCmd ( link.JoinCommand );
        }

        /// <summary>
        /// This is a field initialiser, so the level exists before the constructor body runs and
        /// its AddCmd calls always have a target.
        /// </summary>
        private readonly CmdLevel cmdLevel =
                new CmdLevel (
                        "Tagging" ,
                        "Interact with metadata tags." );
    }
}
