/*
 * Walks a GroupNode tree depth-first and mirrors it into ControlGroup and FunctionGroup objects.
 * Each ControlNode adds its control id to the current control group and one function id to the
 * current function group. Each nested GroupNode creates a pair of child groups, attaches them, and
 * then fills them from its own children.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{ 

    internal static class GroupNodeExtensions
    {
        public static void AddChildrenTo(this GroupNode group, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            foreach (var node in group.Children)
            {
                AddTo(node, controlGroup, functionGroup);
            }
        }

        /// <summary>
        /// Dispatches on the node's runtime type; a node of any other subclass is skipped without
        /// error.
        /// </summary>
        private static void AddTo(this AssignmentNode node, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            switch (node)
            {
                case ControlNode controlNode:
                    AddTo(controlNode, controlGroup, functionGroup);
                    break;
                case GroupNode groupNode:
                    AddTo(groupNode, controlGroup, functionGroup);
                    break;
            }
        }

        private static void AddTo(this ControlNode node, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
           controlGroup.AddControl(node.ControlId);
            // A null function id becomes GroupBuilder.NoFunctionId, so each control added here is
            // matched by exactly one function added.
            functionGroup.AddFunction(node.FunctionId ?? GroupBuilder.NoFunctionId);
        }


        private static void AddTo(this GroupNode node, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            var childControlGroup = new ControlGroup(node.ControlGroupId, AssignerControlLocation.Here);
            FunctionGroup childFunctionGroup = new FunctionGroup(node.FunctionGroupId);
            controlGroup.AddControlGroup(childControlGroup);
            functionGroup.AddFunctionGroup(childFunctionGroup, null);
            // Recurses into the new child groups, so the groups nest as deeply as the node tree
            // does.
            AddChildrenTo(node, childControlGroup, childFunctionGroup);
        }
    }
}
