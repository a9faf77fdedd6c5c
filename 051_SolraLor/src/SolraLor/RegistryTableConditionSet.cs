/*
 * Defines the LIST command, which prints the registry's logical devices, optionally filtered by a
 * comma-separated list of tags. Given tag strings are resolved through the global tags registry,
 * and devices are kept by HasTags on the resolved names.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class RegistryTableConditionSet
    {
        private const string TagsArgument = "topLevelTags";
        
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly GlobalTagsRegistry globalTagsRegistry;
        internal RegistryTableConditionSet(LogicalDevicesRegistry registry, GlobalTagsRegistry tagsRegistry)
        {
            logicalDevicesRegistry = registry;
            globalTagsRegistry = tagsRegistry;
        }

        public CmdBase AttachDialog
        {
            get
            {
                return new Cmd("LIST", "Lists logical devices.", ListLogicalDevices,
                               new OptionalArgument(TagsArgument, "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        private void ListLogicalDevices(UserArgumentValues args)
        {
            // The devices are copied to an array so the filter can replace it and Length can be
            // checked.
            var devices = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();
            if (args.GetValueForArgument(TagsArgument, out string tagsStr))
            {
                // Example: "a, b ,zz" is trimmed to a, b and zz. If GetTag returns null for zz,
                // that entry is dropped, and the resolved tags' names are used.
                string[] tags = tagsStr.Split(',').Select(part => part.Trim()).Select(globalTagsRegistry.GetTag).WhereNotNull().Select(tag => tag.Name).ToArray();
                devices = devices.Where(device => device.HasTags(tags)).ToArray();
            }
            // Each device is printed with its ToString text, one per line.
            if (devices.Length == 0) Console.WriteLine("No logical devices found."); else foreach (var device in devices) Console.WriteLine(device);
        }
    }
}
