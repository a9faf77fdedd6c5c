/*
 * Builds the "Tagging" command group. The constructor creates each tag command handler, passes it
 * the shared global tags registry (one handler also gets the domains manager) and adds its command
 * to the group. The LIST command prints a table of every global tag, and DELETE removes one tag by
 * name after checking its characters.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using System;
using System.Linq;

namespace SolraLor
{
  internal class ViewEditor
  {
    private readonly CmdLevel m_cmdGroup = new CmdLevel("Tagging", "Interact with metadata tags.");
    internal ViewEditor(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry keywordRegistry,
      DomainsManager domains)
    {

      var loader = new ActivityLoader(keywordRegistry);
      Cmd.AddCmd(loader.CreateRow);

      var deleteTag = new ConfigSettings(keywordRegistry);
      Cmd.AddCmd(deleteTag.CmdSet);

      var listTags = new FunctionEventArgs(keywordRegistry);
      Cmd.AddCmd(listTags.CmdSet);

      var activity = new ActivityEventArgs(keywordRegistry, domains);
      Cmd.AddCmd(activity.CmdSet);
    }

    internal CmdLevel Cmd => m_cmdGroup;
  }

  internal sealed class FunctionEventArgs
  {
    private readonly GlobalTagsRegistry m_tagsRegistry;
    internal FunctionEventArgs(GlobalTagsRegistry tagsRegistry)
    {
      m_tagsRegistry = tagsRegistry;
    }

    /// <summary>
    /// The column layout is static and shared by every instance; each row shows a tag's name, uid,
    /// and a check mark when the tag is top-level.
    /// </summary>
    private static readonly Tabulator<GlobalTag> m_tabulator = new Tabulator<GlobalTag>(new[]{
      new ColumnDefinition<GlobalTag>("name",
        (keyword) => { return keyword.Name; }),
      new ColumnDefinition<GlobalTag>("uid",
        (keyword) => { return keyword.Uid; }),
      new ColumnDefinition<GlobalTag>("top-level",
        (keyword) => { return keyword.IsTopLevel.ToCheckMarkString(); })
    });

    public CmdBase CmdSet
    {
      get
      {
        return new Cmd("LIST", "Lists global tags.",
          List);
      }
    }

    private void List()
    {
      var tags = m_tagsRegistry.AllTags;
      // With no tags, a short message is printed in place of an empty table and a zero count.
      if (tags.Length == 0)
      {
        Console.WriteLine("No global tags.");
        return;
      }
      
      Console.WriteLine("Number of global tags: {0}", tags.Length);
      Console.WriteLine(m_tabulator.Tabulate(tags));
    }
  }

  internal sealed class ConfigSettings
  {
    private const string NameArg = "name";
    private readonly GlobalTagsRegistry m_tagsRegistry;
    internal ConfigSettings(GlobalTagsRegistry tagsRegistry)
    {
      m_tagsRegistry = tagsRegistry;
    }

    public CmdBase CmdSet
    {
      get
      {
        return new Cmd("DELETE", "Deletes a global tag.",
          Delete,
          new Argument[] { 
            new MandatoryArgument(NameArg,
            "Name of the tag.")});
      }
    }

    private void Delete(UserArgumentValues args)
    {
      string name;
      if (!args.GetValueForArgument(NameArg, out name))
        return;
      // The name must consist only of letters or digits as char.IsLetterOrDigit defines them,
      // which includes non-ASCII letters; spaces and punctuation cause a rejection before the
      // registry is asked.
      if (!name.All(char.IsLetterOrDigit))
      {
        Console.WriteLine("{0} is not a valid tag name.", name);
        return;
      }
      // A false return from DeregisterTag is reported as a failure, and the success message is
      // skipped.
      if(!m_tagsRegistry.DeregisterTag(name))
      {
        Console.WriteLine("Failed to remove tag with name " + name + ".");
        return;
      }
      Console.WriteLine("Removed " + name + ".");
    }
  }
}
