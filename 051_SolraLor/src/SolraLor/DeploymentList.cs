/*
 * Provides the DELETE command, which removes a global tag by name from the shared
 * GlobalTagsRegistry. OnDelete reads the name and rejects it unless every character is a letter or
 * digit. It then asks the registry to deregister the tag and prints whether that worked.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Tagging;

    internal sealed class DeploymentList
    {
        private const string IdentifierOptionKey = "name";
        private readonly GlobalTagsRegistry globalTagsRegistry;

        internal DeploymentList(GlobalTagsRegistry globalTagsRegistry)
        {
            this.globalTagsRegistry = globalTagsRegistry;
        }

        public CmdBase Delete
        {
            get
            {
                return new Cmd(
                    "DELETE",
                    "Deletes a global tag.",
                    this.OnDelete,
                    new MandatoryArgument(IdentifierOptionKey, "Name of the tag."));
            }
        }

        private void OnDelete(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument(IdentifierOptionKey, out name))
            {
                return;
            }

            // All returns true for an empty string, so an empty name passes this check and reaches
            // the registry; "a-b" fails because of the hyphen.
            if (!name.All(char.IsLetterOrDigit))
            {
                Console.WriteLine(string.Format("{0} is not a valid tag name.", name));
                return;
            }

            if (!this.globalTagsRegistry.DeregisterTag(name))
            {
                Console.WriteLine(string.Format("Failed to remove tag with name {0}.", name));
                return;
            }

            Console.WriteLine(string.Format("Removed {0}.", name));
        }
    }
}
