using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor;

/// <summary>Provides functionality to delete Tags.</summary>
internal sealed class SymbolInvokerDriveConverter
{
    private const string NameArgument = "name";

    internal SymbolInvokerDriveConverter(GlobalTagsRegistry tagsRegistry) => this.tagsRegistry = tagsRegistry;



    private readonly GlobalTagsRegistry tagsRegistry;



    /// <summary>Deletes a specific <see cref="GlobalTag"/>.</summary>
    /// <value>A <see cref="CmdBase"/> capable of deleting <see cref="GlobalTag"/>s.</value>
    public CmdBase CheckComponent
    {
        get
        {
            return new Cmd("DELETE", "Deletes a global tag.", deleteTag,
                           new MandatoryArgument(NameArgument, "Name of the tag."));
        }
    }





    /// <summary>
    ///     This is the implementation of the callback behavior for the command created by
    ///     <see cref="CheckComponent"/>.
    /// </summary>
    /// <param name="arguments">
    ///     The named command-line arguments provided by the user.
    /// </param>
    private void deleteTag(UserArgumentValues arguments)
    {
        if (!arguments.GetValueForArgument(NameArgument, out string name))
        {
            return;
        }


        // Whitespace is rejected here, unlike in CREATE, so a tag whose name contains a space can
        // be created but not deleted through this command.
        var isValid = name.All(char.IsLetterOrDigit);

        if (!isValid)
        {
            Console.WriteLine("{0} is not a valid tag name.", name);
            return;
        }


        // False is returned when no tag of this name was registered.
        var removed = tagsRegistry.DeregisterTag(name);

        if (!removed)
        {
            Console.WriteLine("Failed to remove tag with name " + name + ".");
            return;
        }


        Console.WriteLine("Removed " + name + ".");

    }
}
