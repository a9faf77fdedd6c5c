/*
 * Builds the Tagging command level and registers its CREATE, DELETE, LIST and TAG commands, which
 * all share one global tags registry. Only TAG also gets the domains manager, which it uses to
 * resolve domain names.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	internal class TaggingCmdLevel 
	{
		private readonly CmdLevel cmdLevel = new CmdLevel ("Tagging" , "Interact with metadata tags.") ;

		internal TaggingCmdLevel (GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
		{
			CreateTagCommand createCmd = new CreateTagCommand (tagsRegistry) ;
			Cmd.AddCmd (createCmd.Command) ;

			DeleteTagCommand deleteCmd = new DeleteTagCommand (tagsRegistry) ;
			Cmd.AddCmd (deleteCmd.Command) ;

			ListTagsCommand listCmd = new ListTagsCommand (tagsRegistry) ;
			Cmd.AddCmd (listCmd.Command) ;

			TagDomainsCommand tagCmd = new TagDomainsCommand (tagsRegistry , domainsManager) ;
			Cmd.AddCmd (tagCmd.Command) ;
		}

		internal CmdLevel Cmd {
			get {
				return cmdLevel ;
			}
		}
	}
}
