using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor;

/// <summary>Provides functionality to list registered Tags.</summary>
internal sealed class AspectSerializerDriveConverter
{

    internal AspectSerializerDriveConverter(GlobalTagsRegistry tagsRegistry) => this.tagsRegistry = tagsRegistry;



    private static readonly Tabulator<GlobalTag> TagsTabulator = new(
            new ColumnDefinition<GlobalTag>("name", _ => _.Name),
            new ColumnDefinition<GlobalTag>("uid", _ => _.Uid),
            new ColumnDefinition<GlobalTag>("top-level", _ => _.IsTopLevel.ToCheckMarkString()));



    private readonly GlobalTagsRegistry tagsRegistry;



    /// <summary>Lists registered <see cref="GlobalTag"/>s.</summary>
    /// <value>A <see cref="CmdBase"/> capable of listing <see cref="GlobalTag"/>s.</value>
    public CmdBase CheckComponent => new Cmd("LIST", "Lists global tags.", listTags);





    /// <summary>
    ///     This is the implementation of the callback behavior for the command created by
    ///     <see cref="CheckComponent"/>.
    /// </summary>
    private void listTags()
    {
        var tags = tagsRegistry.AllTags;

        // An empty registry prints a message instead of an empty table.
        if (tags.Length == 0)
        {
            Console.WriteLine("No global tags.");
            return;
        }


        Console.WriteLine($"Number of global tags: {tags.Length}");

        Console.WriteLine(TagsTabulator.Tabulate(tags, false));

    }

}
