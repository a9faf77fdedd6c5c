/*
 * Provides the LIST diagnostic command, exported through MEF as a logicals command, which prints
 * logical device domains. It can optionally print only the domains that carry given metadata tags.
 * Tag names from the comma-separated argument are trimmed, looked up in the global tags registry
 * and passed through a helper before the slots are filtered.
 */
#region Using Directives

using PRIRORA.CmdInterp;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

using System;
using System.ComponentModel.Composition;
using System.Linq; 

using Utils;

#endregion Using Directives

namespace PRIRORA.SolraLor.Diagnostics.Logicals
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class ListLogicals :
      LogicalsCommand
    {
        #region Constructors
        [ImportingConstructor]
        private ListLogicals(
          [Import] LogicalDevicesRegistry logicalDevices,
          [Import] GlobalTagsRegistry globalTags)
        {
            this.logicalDevices = logicalDevices;
            this.globalTags = globalTags;
        }
        #endregion Constructors
        #region Properties
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                  "LIST",
                  "Lists logical devices.",
                  this.Execute,
                  new OptionalArgument(TagsArgument, "Any metadata tags by which to filter results (comma separated).")
                );
            }
        }
        #endregion Properties

        #region Methods
        private void Execute(UserArgumentValues args)
        {
            // The domains are taken as an array so the empty check below can use Length whether or
            // not filtering ran.
            Slot[] slots = this.logicalDevices.AllLogicalDeviceDomains.ToArray();
            string tagList;
            if (args.GetValueForArgument(TagsArgument, out tagList))
            {
                GlobalTagsRegistry tags = this.globalTags;
                // For an argument such as "alarm, pump", the names become "alarm" and "pump"
                // before lookup. The names passed on to HasTags are those of the tag objects that
                // come back.
                string[] tagNames = ProcessEventArgsStubLoader.TestStream(
                    tagList.Split(',').Select(tagName => tagName.Trim()).Select(tags.GetTag))
                  .Select(tag => tag.Name)
                  .ToArray();
                // A slot is kept only if HasTags accepts the whole list of names at once.
                slots = slots.Where(slot => slot.HasTags(tagNames)).ToArray();
            }
            // An empty result, whether there are no domains or the filter matched none, prints one
            // message instead of an empty list.
            if (slots.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
            }
            else
            {
                foreach (Slot slot in slots)
                {
                    Console.WriteLine(slot);
                }
            }
        }
        #endregion Methods

        #region Fields
        private const string TagsArgument = "topLevelTags";
        private readonly LogicalDevicesRegistry logicalDevices;
        private readonly GlobalTagsRegistry globalTags;
        #endregion Fields
    }
}
