using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace UIFramework.Assignment
{
    /// <summary>
    /// All identifiers copy the scope's regularity, regular and index values unchanged.
    /// </summary>
    internal static class AssignerScopeExtensions
    {
        /// <summary>
        /// Creates a <see cref="ControlId"/> from the name prefix of the <see cref="AssignerScope"/> followed by the given name.
        /// </summary>
        public static ControlId CreateControlId(this AssignerScope scope, string name)
          => new ControlId(scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index);

        /// <summary>
        /// Creates a <see cref="ControlGroupId"/> from the name prefix of the <see cref="AssignerScope"/>.
        /// </summary>
        /// <param name="suffix">Optional ending of the group identifier.</param>
        public static ControlGroupId CreateControlGroupId(this AssignerScope scope, string suffix = "") 
            => new ControlGroupId(scope.NamePrefix + suffix, scope.Regularity, scope.Regular, scope.Index);

        /// <summary>
        /// Unlike the other helpers, the function name does not get the scope's name prefix; only
        /// regularity, regular and index come from the scope. The location defaults to the client.
        /// </summary>
        public static NetworkFunctionId CreateFunctionId(this AssignerScope scope, string name, AssignerFunctionLocation location = AssignerFunctionLocation.Client)
          => new NetworkFunctionId(name, scope.Regularity, scope.Regular, scope.Index, location);

        /// <summary>
        /// Built the same way as the control group identifier, so a scope and suffix give matching
        /// control and function group names.
        /// </summary>
        public static FunctionGroupId CreateFunctionGroupId(this AssignerScope scope, string suffix = "")
          => new FunctionGroupId(scope.NamePrefix + suffix, scope.Regularity, scope.Regular, scope.Index);

    }
}
