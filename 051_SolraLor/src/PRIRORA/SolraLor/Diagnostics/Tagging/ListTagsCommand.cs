/*
 * Registers the LIST console command, which prints every tag in the imported GlobalTagsRegistry,
 * one per line, in each tag's string form.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor.Diagnostics.Tagging
{
    /// <summary>
    /// Command type for listing all tags.
    /// </summary>
    [Export(typeof(TaggingCommand))]
    internal sealed class ListTagsCommand : TaggingCommand
    {
        private readonly GlobalTagsRegistry tagsRegistry;

        [ImportingConstructor]
        private ListTagsCommand([Import] GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                // The command takes no arguments, so ListTags is bound with an empty parameter
                // list.
                return new Cmd(
                    "LIST",
                    "Lists global tags.",
                    ListTags
                    );
            }
        }

        private void ListTags()
        {
            var tags = tagsRegistry.AllTags;

            foreach (var tag in tags)
            {
                Console.WriteLine(tag);
            }
        }
    }
}
