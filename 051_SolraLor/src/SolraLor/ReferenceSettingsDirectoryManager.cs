/*
 * Builds the DELETE tagging command, which checks a tag name and asks the global tags registry to
 * deregister it. A false return from the registry is the only failure signal and prints the
 * failure message; otherwise the removed name is echoed.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Removing global tags
    /// </summary>
    internal sealed class ReferenceSettingsDirectoryManager
    {
        private const string NameArgument = "name";
        private readonly GlobalTagsRegistry tagsRegistry;

        internal ReferenceSettingsDirectoryManager(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        /// <summary>
        /// Gets the command which removes existing global tags.
        /// </summary>
        public CmdBase ConnectToolbox
        {
            get
            {
                return new Cmd(
                    "DELETE",
                    "Deletes a global tag.",
                    DeleteTag,
                    new MandatoryArgument(NameArgument, "Name of the tag.")
                );
            }
        }

        private void DeleteTag(UserArgumentValues args)
        {
            string tagName;
            if (!args.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }

            // Only letters and digits pass, which is stricter than CREATE's check because
            // whitespace is refused: "tag1" passes and "tag 1" does not.
            if (!tagName.All(char.IsLetterOrDigit))
            {
                Console.WriteLine(tagName + " is not a valid tag name.");
                return;
            }

            if (!tagsRegistry.DeregisterTag(tagName))
            {
                Console.WriteLine("Failed to remove tag with name " + tagName + ".");
                return;
            }
            Console.WriteLine("Removed " + tagName + ".");
        }
    }
}
