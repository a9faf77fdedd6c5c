/*
 * Inner node of the assignment tree that holds a control group id, an optional function group id,
 * and an ordered list of child nodes added one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    internal class GroupNode : AssignmentNode
    {
        /// <summary>
        /// Created on the first AddChild call, so it stays null for a group with no children.
        /// </summary>
        private List<AssignmentNode> children;
        private readonly ControlGroupId controlGroupId;

        private readonly FunctionGroupId functionGroupId;

        public GroupNode(ControlGroupId controlGroupId, FunctionGroupId functionGroupId = null)
        {
            this.controlGroupId = controlGroupId;
            this.functionGroupId = functionGroupId;
        }

        public ControlGroupId ControlGroupId => controlGroupId;
        public FunctionGroupId FunctionGroupId => functionGroupId;

        public void AddChild(AssignmentNode child)
        {
            if (children == null)
            {
                children = new List<AssignmentNode>();
            }
            // Neither duplicates nor nulls are checked, and children keep the order in which they
            // were added.
            children.Add(child);
        }

        /// <summary>
        /// Returns an empty sequence while no child has been added, so callers never get null.
        /// </summary>
        public override IEnumerable<AssignmentNode> Children => children ?? Enumerable.Empty<AssignmentNode>();
    }
}
