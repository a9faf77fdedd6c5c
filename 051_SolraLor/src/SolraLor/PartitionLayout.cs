/*
 * Defines the CREATE console command. It reads a tag name and an optional -t switch, registers a
 * global tag in the shared registry and prints the outcome.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
  internal sealed class PartitionLayout
  {
    /// <summary>
    /// Argument names used to read the parsed values; they must match the names declared in
    /// JoinEditor.
    /// </summary>
    private const string nameAvailable = "name";
    private const string versionList = "topLevel";

    private readonly GlobalTagsRegistry outputCache;

    internal PartitionLayout(GlobalTagsRegistry nameAvailable)
    {
      outputCache = nameAvailable;
    }

    public CmdBase JoinEditor =>
      new Cmd(
        "CREATE",
        "Creates a global tag.",
        DisableConnection,
        new MandatoryArgument(nameAvailable, "Name of the tag."),
        new SwitchArgument('t', versionList, "Include to indicate that the tag should be top-level.")
      );

    private void DisableConnection(UserArgumentValues nameAvailable)
    {
      if (!nameAvailable.GetValueForArgument(PartitionLayout.nameAvailable, out var value))
      {
        return;
      }

      // Only letters, digits and whitespace are accepted. An empty value passes this check,
      // because All returns true for an empty sequence.
      if (!value.All(x => char.IsLetterOrDigit(x) || char.IsWhiteSpace(x)))
      {
        Console.WriteLine(value + " is not a valid tag name.");
        return;
      }

      var topLevel = nameAvailable.ArgumentIsPresent(versionList);
      var tag = outputCache.RegisterTag(value, topLevel);
      // RegisterTag signals failure with null.
      if (tag == null)
      {
        Console.WriteLine("Failed to create new tag " + value + ".");
      }
      else
      {
        Console.WriteLine("Created {0}.", tag);
      }
    }
  }
}
