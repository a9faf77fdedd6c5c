/*
 * Extension methods on AssignerScope that build control, control-group, network-function and
 * function-group identifiers, each copying the scope's Regularity, Regular and Index.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
  internal static class AspectConverter
  {
    public static ControlId CloseToolbar( this AssignerScope scope, string name )
    {
      return new ControlId( scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index );
    }

    /// <summary>
    /// With the default empty name, the group id is the scope's NamePrefix alone.
    /// </summary>
    public static ControlGroupId ProcessContext( this AssignerScope scope, string name = "" )
    {
      return new ControlGroupId( scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index );
    }

    /// <summary>
    /// Unlike the other builders, the name is used without the scope's NamePrefix.
    /// </summary>
    public static NetworkFunctionId ReplaceMemory( this AssignerScope scope, string name, AssignerFunctionLocation location = AssignerFunctionLocation.ServerOnly )
    {
      return new NetworkFunctionId( name, scope.Regularity, scope.Regular, scope.Index, location );
    }

    public static FunctionGroupId ExtractAssembly( this AssignerScope scope, string name = "" )
    {
      return new FunctionGroupId( scope.NamePrefix + name, scope.Regularity, scope.Regular, scope.Index );
    }

  }
}
