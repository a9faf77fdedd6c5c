/*
 * Provides the LIST logicals command, which prints every logical device domain. When a
 * comma-separated tag argument is given, it prints only the devices that carry all of those tags.
 * If nothing is left, it prints a single "No logical devices found." line.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    [Export(typeof (LogicalsCommand))]
    sealed class FunctionSettingsServerLayout : LogicalsCommand
    {
        const string TopLevelTagsArg = "topLevelTags";

        readonly LogicalDevicesRegistry logicalDevices;
        readonly GlobalTagsRegistry globalTags;

        [ImportingConstructor]
        FunctionSettingsServerLayout([Import] LogicalDevicesRegistry logicalDevices, [Import] GlobalTagsRegistry globalTags)
        {
            this.logicalDevices = logicalDevices;
            this.globalTags = globalTags;
        }

        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd(
                    "LIST",
                    "Lists logical devices.",
                    ListDevices,
                    new PRIRORA.CmdInterp.OptionalArgument(TopLevelTagsArg, "Any metadata tags by which to filter results (comma separated).")
                );
            }
        }

        void ListDevices(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // The query is deferred and runs only when it is materialised below, after any tag
            // filter has been added.
            var objects = from p in this.logicalDevices.AllLogicalDeviceDomains select p;

            string topLevelTags;
            if (args.GetValueForArgument(TopLevelTagsArg, out topLevelTags))
            {
                var topLevelGlobalTags = this.globalTags;
                // Each name is trimmed and looked up in the global tag registry, so "a, b" looks
                // up "a" and "b". The names of the tags returned through LoadPage become the names
                // a device must have.
                var topLevelTagArray = Utils.ToolboxOptionsServerLayout.LoadPage(
                    (from t in topLevelTags.Split(',')
                     select t.Trim()).Select(t => topLevelGlobalTags.GetTag(t))).ToArray();
                var requiredTags = (from t in topLevelTagArray select t.Name).ToArray();

                // A device is kept only if HasTags accepts the whole array of required names.
                objects = from o in objects
                          where o.HasTags(requiredTags)
                          select o;
            }

            // Materialised once, so the emptiness check and the printing use the same results.
            var objectArray = objects.ToArray();
            if (objectArray.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }
            foreach (var o in objectArray)
                Console.WriteLine(o);
        }
    }
}
