/*
 * Mirrors a tree of addins into control groups and function groups by recursion. Each
 * NetworkConverter child adds its control and function to the current pair of groups. Each nested
 * ViewStream creates a new pair, attaches it to the current one and walks its own children into
 * it. Only the root's children are walked, and any other addin type is skipped.
 */
namespace UIFramework.Assignment
{
    using PRIRORA.AssignerGroups;
    using PRIRORA.NetworkTypes;

    internal static class AssemblyStack
    {
        public static void ConnectConfig(this ViewStream captionList, ControlGroup firstQuery, FunctionGroup optionsHandle)
        {
            foreach (var x in captionList.JoinStream)
            {
                JoinPlugin(x, firstQuery, optionsHandle);
            }
        }

        private static void JoinPlugin(this AddinResolver captionList, ControlGroup firstQuery, FunctionGroup optionsHandle)
        {
            // The typed variables make these calls bind to the specific overloads below, not back
            // to this one.
            if (captionList is NetworkConverter a)
            {
                JoinPlugin(a, firstQuery, optionsHandle);
            }
            else if (captionList is ViewStream b)
            {
                JoinPlugin(b, firstQuery, optionsHandle);
            }
        }

        private static void JoinPlugin(this NetworkConverter captionList, ControlGroup firstQuery, FunctionGroup optionsHandle)
        {
            firstQuery.AddControl(captionList.JoinCondition);
            // Putting NoFunctionId in place of a missing function keeps one function entry per
            // added control.
            optionsHandle.AddFunction(captionList.UpdateTemplate ?? GroupBuilder.NoFunctionId);
        }

        private static void JoinPlugin(this ViewStream captionList, ControlGroup firstQuery, FunctionGroup optionsHandle)
        {
            var a = new ControlGroup(captionList.ShowPlugin, AssignerControlLocation.ActiveElement);
            var b = new FunctionGroup(captionList.ListProcess);
            firstQuery.AddControlGroup(a);
            optionsHandle.AddFunctionGroup(b);
            // Recursing with the new groups places this addin's children inside them, one level
            // down.
            ConnectConfig(captionList, a, b);
        }
    }
}
