/*
 * Extension methods on AssignerScope that build identifiers from the scope. Each one copies the
 * scope's Regularity, Regular and Index unchanged. The control, control-group and function-group
 * ids put NamePrefix in front of the given name, so a prefix "File." and item "Open" give
 * "File.Open". GenerateAspect does not add the prefix: it passes the function name as given, with
 * a location that defaults to MenuItems.
 */
using System;

using PRIRORA.UIFramework.Assigner;

using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    internal static class AssistantTable
    {
        public static ControlId RemoveMenuItem(this AssignerScope scope, string item)
        {
            return new ControlId($"{scope.NamePrefix}{item}", scope.Regularity, scope.Regular, scope.Index);
        }

        /// <summary>
        /// With the default empty header, the group id's name is just the scope's NamePrefix.
        /// </summary>
        public static ControlGroupId JoinPane(this AssignerScope scope, string containerHeader = "")
        {
            return new ControlGroupId($"{scope.NamePrefix}{containerHeader}", scope.Regularity, scope.Regular, scope.Index);
        }

        public static NetworkFunctionId GenerateAspect(this AssignerScope scope, string func, AssignerFunctionLocation loc = AssignerFunctionLocation.MenuItems)
        {
            return new NetworkFunctionId(func, scope.Regularity, scope.Regular, scope.Index, loc);
        }

        public static FunctionGroupId SelectSolution(this AssignerScope scope, string containerHeader = "")
        {
            return new FunctionGroupId($"{scope.NamePrefix}{containerHeader}", scope.Regularity, scope.Regular, scope.Index);
        }
    }
}
