/*
 * Copies a ToolboxSite tree into nested ControlGroup and FunctionGroup objects, walking it depth
 * first in the order the children are enumerated. A PackageToken adds one entry to each
 * destination group. A nested ToolboxSite gets its own pair of groups, which are attached to the
 * parent's pair and then filled by recursion.
 */
using PRIRORA.AssignerGroups;

using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    internal static class BuilderResolver
    {
        /// <summary>
        /// The caller supplies the destination groups for this site's direct children, while the
        /// site's own group ids are not used here.
        /// </summary>
        public static void RemoveMenuItem(this ToolboxSite site, ControlGroup destGroup, FunctionGroup destFuncGroup)
        {
            foreach(ConditionService child in site.BatchBuildServer)
            {
                child.JoinPane(destGroup, destFuncGroup);
            }
        }

        private static void JoinPane(this ConditionService child, ControlGroup destGroup, FunctionGroup destFuncGroup)
        {
            // Children that are neither a PackageToken nor a ToolboxSite match no case and add
            // nothing.
            switch(child)
            {
                case PackageToken p: p.JoinPane(destGroup, destFuncGroup); break;
                case ToolboxSite s: s.JoinPane(destGroup, destFuncGroup); break;
            }
        }

        private static void JoinPane(this PackageToken p, ControlGroup destGroup, FunctionGroup destFuncGroup)
        {
            destGroup.AddControl(p.ControlId);
            // A token without a function still adds GroupBuilder.NoFunctionId, so every token adds
            // exactly one function entry alongside its one control.
            destFuncGroup.AddFunction(p.FunctionId ?? GroupBuilder.NoFunctionId);
        }

        private static void JoinPane(this ToolboxSite site, ControlGroup destGroup, FunctionGroup destFuncGroup)
        {
            // Nested groups always take the MenuItems control location.
            ControlGroup myGroup = new ControlGroup(site.ControlGroupId, AssignerControlLocation.MenuItems);
            FunctionGroup myFuncGroup = new FunctionGroup(site.FunctionGroupId);

            destGroup.AddControlGroup(myGroup);
            destFuncGroup.AddFunctionGroup(myFuncGroup);

            // Recursion fills the new groups that were just attached, so the nesting depth matches
            // the site tree.
            site.RemoveMenuItem(myGroup, myFuncGroup);
        }
    }
}
