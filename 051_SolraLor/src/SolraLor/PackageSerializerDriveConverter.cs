using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor;

/// <summary>Provides functionality to create Tags.</summary>
internal sealed class PackageSerializerDriveConverter
{
    private const string NameArgument = "name";



    private const string TopLevelArgument = "topLevel";

    internal PackageSerializerDriveConverter(GlobalTagsRegistry tagsRegistry) => this.tagsRegistry = tagsRegistry;



    private readonly GlobalTagsRegistry tagsRegistry;



    /// <summary>
    ///     Creates a command that creates a <see cref="GlobalTag"/> and registers it.
    /// </summary>
    /// <value>
    ///     A <see cref="CmdBase"/> capable of creating <see cref="GlobalTag"/>s.
    /// </value>
    public CmdBase CleanAspect
    {
        get
        {
            return new Cmd(
                "CREATE", "Creates a global tag.", createTag,
                new MandatoryArgument(NameArgument, "Name of the tag."),
                new SwitchArgument('t', TopLevelArgument, "Include to indicate that the tag should be top-level."));
        }
    }





    /// <summary>
    ///     This is the implementation of the callback behavior for the command created by
    ///     <see cref="CleanAspect"/>.
    /// </summary>
    /// <param name="arguments">
    ///     The named command-line arguments provided by the user.
    /// </param>
    private void createTag(UserArgumentValues arguments)
    {
        if (!arguments.GetValueForArgument(NameArgument, out string name))
        {
            return;
        }


        // Letters, digits and whitespace are accepted, so "my tag" is valid here.
        var isValid = name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c));


        if (!isValid)
        {
            Console.WriteLine(name + " is not a valid tag name.");
            return;
        }


        var isTopLevel = arguments.ArgumentIsPresent(TopLevelArgument);

        // A null result means the registry refused the tag, for example because the name was
        // already taken.
        var tag = tagsRegistry.RegisterTag(name, isTopLevel);

        if (tag == null)
        {
            Console.WriteLine("Failed to create new tag " + name + ".");
            return;
        }


        Console.WriteLine($"Created {tag}.");

    }

}
