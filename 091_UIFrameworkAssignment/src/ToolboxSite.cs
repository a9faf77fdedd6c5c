/*
 * Branch tree node that carries a control-group id, an optional function-group id and an ordered
 * list of child nodes. FormatOutline appends children in call order. BatchBuildServer yields them
 * in that order, or an empty sequence if none were added.
 */
using System.Collections.Generic;

using PRIRORA.AssignerGroups;

using PRIRORA.NetworkTypes;
using System.Linq;

namespace UIFramework.Assignment
{
    internal class ToolboxSite : ConditionService
    {
        public ToolboxSite(ControlGroupId controlGroupId, FunctionGroupId functionGroupId = null)
        {
            this.controlGroupId = controlGroupId;
            this.functionGroupId = functionGroupId;
        }

        private readonly ControlGroupId controlGroupId;
        public ControlGroupId ControlGroupId
        {
            get { return controlGroupId; }
        }

        private readonly FunctionGroupId functionGroupId;
        public FunctionGroupId FunctionGroupId
        {
            get { return functionGroupId; }
        }

        /// <summary>
        /// The list stays null until the first child is added.
        /// </summary>
        private List<ConditionService> children;
        public void FormatOutline(ConditionService child)
        {
            if(this.children == null)
            {
                this.children = new List<ConditionService>();
            }
            // Duplicates are not checked, so adding the same node twice makes it appear twice.
            this.children.Add(child);
        }

        public override IEnumerable<ConditionService> BatchBuildServer
        {
            // This returns the internal list itself rather than a copy.
            get { return children ?? Enumerable.Empty<ConditionService>(); }
        }
    }
}
