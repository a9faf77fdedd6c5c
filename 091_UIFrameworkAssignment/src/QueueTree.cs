/*
 * Mirrors a page tree into nested ControlGroup and FunctionGroup pairs. Walking starts at a
 * ProcessManager's children, and each child is dispatched by its runtime type. A MemoryAttribute
 * leaf adds one control and one function to the current pair. A nested ProcessManager creates a
 * child pair, attaches it to the current pair and then recurses into its own children. Children
 * are handled in the order they were added, and node types other than these two add nothing.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    internal static class QueueTree
    {
        public static void AddChildrenToControlGroupAndFunctionGroup(this ProcessManager pageStack, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            foreach (var child in pageStack.Children)
            {
                child.AddToControlGroupAndFunctionGroup(controlGroup, functionGroup);
            }
        }

        private static void AddToControlGroupAndFunctionGroup(this OptionsManager page, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            // A node that is neither a MemoryAttribute nor a ProcessManager matches no case and is
            // skipped.
            switch (page)
            {
                // The pattern variable is typed MemoryAttribute, so this call binds to the more
                // specific overload and does not loop back into this method.
                case MemoryAttribute pageBookmark:
                    pageBookmark.AddToControlGroupAndFunctionGroup(controlGroup, functionGroup);
                    break;
                case ProcessManager pageStack:
                    pageStack.AddToControlGroupAndFunctionGroup(controlGroup, functionGroup);
                    break;
            }
        }

        private static void AddToControlGroupAndFunctionGroup(this MemoryAttribute pageBookmark, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            controlGroup.AddControl(pageBookmark.ControlId, null);
            // A leaf without a function id still adds an entry, using NoFunctionId in its place.
            functionGroup.AddFunction(pageBookmark.FunctionId ?? GroupBuilder.NoFunctionId);
        }

        private static void AddToControlGroupAndFunctionGroup(this ProcessManager pageStack, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            // The child pair takes the stack's own ids. The function group id may be null when the
            // stack was built without one.
            var childControlGroup = new ControlGroup(pageStack.ControlGroupId, AssignerControlLocation.CenterLeft);
            var childFunctionGroup = new FunctionGroup(pageStack.FunctionGroupId);

            // The empty child groups are attached first and then filled by the recursive call
            // below, so their contents appear in the tree once the call returns.
            controlGroup.AddControlGroup(childControlGroup);
            functionGroup.AddFunctionGroup(childFunctionGroup, null);

            // The recursion goes as deep as the stacks are nested.
            pageStack.AddChildrenToControlGroupAndFunctionGroup(childControlGroup, childFunctionGroup);
        }
    }

    /// <summary>
    /// A leaf page that holds a control id and an optional function id.
    /// </summary>
    internal class MemoryAttribute : OptionsManager
    {
        private readonly ControlId _controlId;
        private readonly NetworkFunctionId _functionId;

        public MemoryAttribute(ControlId controlId, NetworkFunctionId functionId = null)
        {
            _controlId = controlId;
            _functionId = functionId;
        }

        public ControlId ControlId => _controlId;

        public NetworkFunctionId FunctionId => _functionId;
    }
}
