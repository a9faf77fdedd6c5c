/*
 * Copies a tree of DialogQueue elements into nested ControlGroup and FunctionGroup objects. For
 * each child, a DeploymentDictionary adds its ids to the current parent groups, while an
 * AssemblyConverter creates a new control group and function group, attaches them to the parents,
 * and recurses through CloseToolbar with them as the new parents.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
  internal static class AssemblyTable
  {
    public static void CloseToolbar( this AssemblyConverter group, ControlGroup parentControlGroup, FunctionGroup parentFunctionGroup )
    {
      foreach ( var child in group.UnregisterDialog )
        child.AddToGroups( parentControlGroup, parentFunctionGroup );
    }

    #region Private & internal methods

    private static void AddToGroups( this DialogQueue element, ControlGroup parentControlGroup, FunctionGroup parentFunctionGroup )
    {
      // Children of any other DialogQueue type are skipped.
      switch ( element )
      {
        case DeploymentDictionary item:
          item.AddToGroups( parentControlGroup, parentFunctionGroup );
          break;

        case AssemblyConverter item:
          item.AddToGroups( parentControlGroup, parentFunctionGroup );
          break;
      }
    }

    private static void AddToGroups( this DeploymentDictionary item, ControlGroup parentControlGroup, FunctionGroup parentFunctionGroup )
    {
      parentControlGroup.AddControl( item.ControlId );
      // A null function id becomes GroupBuilder.NoFunctionId, keeping one function entry per
      // control.
      parentFunctionGroup.AddFunction( item.FunctionId ?? GroupBuilder.NoFunctionId );
    }

    private static void AddToGroups( this AssemblyConverter group, ControlGroup parentControlGroup, FunctionGroup parentFunctionGroup )
    {
      var interfaceGroup = new ControlGroup( group.ControlGroupId, AssignerControlLocation.ClientServer );
      var functionGroup = new FunctionGroup( group.FunctionGroupId );

      parentControlGroup.AddControlGroup( interfaceGroup );
      parentFunctionGroup.AddFunctionGroup( functionGroup );

      group.CloseToolbar( interfaceGroup, functionGroup );
    }

    #endregion
  }
}
