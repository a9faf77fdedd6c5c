/*
 * Defines the LIST console command. It prints the number of global tags followed by a table of
 * their name, uid and top-level flag, or a notice when there are none.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;
using static PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<PRIRORA.SolraLor.Tagging.GlobalTag>;

namespace SolraLor
{
  internal sealed class WindowEditor
  {
    /// <summary>
    /// Column layout shared by all instances and built once, when the type is initialized.
    /// </summary>
    private static readonly Tabulator<GlobalTag> nameAvailable = new(
        new ColumnDefinition<GlobalTag>(
          "name",
          x => x.Name
        ),
        new ColumnDefinition<GlobalTag>("uid", x => x.Uid),
        new ColumnDefinition<GlobalTag>("top-level", x => x.IsTopLevel.ToCheckMarkString())
      );

    private readonly GlobalTagsRegistry versionList;

    internal WindowEditor(GlobalTagsRegistry nameAvailable)
    {
      versionList = nameAvailable;
    }

    /// <summary>
    /// Builds a new command object each time the property is read.
    /// </summary>
    public CmdBase GenerateDialog => new Cmd(
        "LIST",
        "Lists global tags.",
        JoinEditor
      );

    private void JoinEditor()
    {
      var tags = versionList.AllTags;

      // Returns early so that an empty table is never printed.
      if (tags.Length == 0)
      {
        Console.WriteLine("No global tags.");
        return;
      }

      Console.WriteLine($"Number of global tags: {tags.Length}");

      Console.WriteLine(nameAvailable.Tabulate(tags, false));
    }
  }
}
