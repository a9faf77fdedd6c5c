/*
 * Defines a CREATE console command that reads a tag name and an optional top-level switch, checks
 * the name, asks the shared GlobalTagsRegistry to register the tag, and prints the outcome.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor {
  internal sealed class Deployment {
    const string NameArgument = "name";
    const string TopLevelArgument = "topLevel";
    readonly GlobalTagsRegistry registry;

    internal Deployment(GlobalTagsRegistry registry) {
      this.registry = registry;
    }

    public CmdBase QuoteSolution {
      get {
        return new Cmd("CREATE", "Creates a global tag.",
        CreateTag,
        new MandatoryArgument(NameArgument, "Name of the tag."),
        new SwitchArgument('t', TopLevelArgument, "Include to indicate that the tag should be top-level."));
      }
    }

    void CreateTag(UserArgumentValues arguments) {
      string name;
      // A missing name ends the command silently, with no message.
      if (!arguments.GetValueForArgument(NameArgument, out name)) {
        return;
      }

      // Only letters, digits and whitespace are accepted. For example, "my tag 2" passes but
      // "my-tag" fails on '-'. An empty string passes, because All is true for no characters.
      if (!name.All(tagChar => char.IsLetterOrDigit(tagChar) || char.IsWhiteSpace(tagChar))) {
        Console.WriteLine(string.Format("{0} is not a valid tag name.", name));
        return;
      }

      bool isTopLevel = arguments.ArgumentIsPresent(TopLevelArgument);

      GlobalTag tag = this.registry.RegisterTag(name, isTopLevel);

      // The registry returns null when it cannot create the tag.
      if (tag == null) {
        Console.WriteLine(string.Format("Failed to create new tag {0}.", name));
      } else {
        Console.WriteLine(string.Format("Created {0}.", tag));
      }
    }
  }
}
