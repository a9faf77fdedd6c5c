/*
 * Defines the DELETE command, which checks a tag name's characters and then asks the global tags
 * registry to deregister that name.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal sealed class DeleteTagCommand
    {
        private readonly GlobalTagsRegistry m_tagsManager;
        private const string NAME_ARGUMENT_NAME = "name";

        internal DeleteTagCommand(GlobalTagsRegistry tagsManager)
        {
            m_tagsManager = tagsManager;
        }

        public CmdBase DELETE_CMD
        {
            get { return new Cmd("DELETE", "Deletes a global tag.", Delete, new MandatoryArgument(NAME_ARGUMENT_NAME, "Name of the tag.")); }
        }
 
        private void Delete(UserArgumentValues argumentValues)
        {
            string name;
            if (!argumentValues.GetValueForArgument(NAME_ARGUMENT_NAME, out name))
            {
                return;
            }

            // Only letters and digits pass here. A name containing whitespace, which CREATE
            // accepts, is reported as invalid before the registry is consulted.
            if (!name.All(char.IsLetterOrDigit))
            {
                Console.WriteLine(name + " is not a valid tag name.");
                return;   
            }

            // A false result from DeregisterTag is reported as a failure and nothing further
            // happens.
            if (!m_tagsManager.DeregisterTag(name))
            {
                Console.WriteLine("Failed to remove tag with name " + name + ".");
                return;
            }

            Console.WriteLine("Removed " + name + ".");
        }
    }
}
