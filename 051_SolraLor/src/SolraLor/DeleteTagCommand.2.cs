/*
 * Builds the console command DELETE, which checks a tag name and asks the global tags registry to
 * deregister it, printing whether that succeeded.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Command for deleting global tags.
    /// </summary>
    internal sealed class DeleteTagCommand
    {
        #region Command names

        private const string NameArgument = "name";

        #endregion

        #region Fields
        private readonly GlobalTagsRegistry registry;
        #endregion

        internal DeleteTagCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("DELETE",
                               "Deletes a global tag.",
                               Execute,
                               new MandatoryArgument(NameArgument, "Name of the tag."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string tagName;
            if(!args.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }

            // Only letters and digits are accepted here, so a name containing a space, such as
            // "Site A", is rejected before the registry is asked.
            if(!tagName.All(char.IsLetterOrDigit))
            {
                System.Console.WriteLine(tagName + " is not a valid tag name.");
                return;
            }

            // DeregisterTag returns false when the tag could not be removed, and that is reported
            // as a failure.
            if(!registry.DeregisterTag(tagName))
            {
                System.Console.WriteLine("Failed to remove tag with name " + tagName + ".");
            }else{
                System.Console.WriteLine("Removed " + tagName + ".");
            }
        }        
    }
}
