/*
 * Extension methods that turn specifiers into group ids, swap pairs and built groups, and that add
 * one function twice to a function group. The conversions are lazy Select projections, so
 * ToFunctionGroupId runs only when the result is enumerated, and again on each enumeration.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

using FunctionGroupSwapPair = PRIRORA.AssignerGroups.FunctionGroupSwapper.SwapFunctionGroupIdPair;

namespace PRIRORA.AssignerGroups
{
  public static class GroupBuilderExtensionMethods
  {
    public static IEnumerable<FunctionGroupId> ToFunctionGroupIds(
      this IEnumerable<IConvertsToFunctionGroupId> sourceEnumerable,
      string functionGroupName)
    {
      return sourceEnumerable.Select(source => source.ToFunctionGroupId(functionGroupName));
    }

    public static IEnumerable<FunctionGroupSwapPair> ToSwapFunctionGroupIdPairs(
      this IEnumerable<IConvertsToFunctionGroupId> sourceEnumerable,
      string parentFunctionGroupName,
      string newContainedFunctionGroupName)
    {
      // Each source yields one pair: its id under the parent group name first, then its id under
      // the new contained group name.
      return sourceEnumerable.
        Select(source => new FunctionGroupSwapPair(source.ToFunctionGroupId(parentFunctionGroupName),
          source.ToFunctionGroupId(newContainedFunctionGroupName)));
    }

    public static ControlGroup BuildSpecifiedControlGroup(
      this ControlGroupSpecifier specifier,
      string controlGroupName)
    {
      // Every control group built here is placed at SourceSwitch.
      return new ControlGroup(specifier.ToControlGroupId(controlGroupName),
        AssignerControlLocation.SourceSwitch);
    }

    public static FunctionGroup BuildSpecifiedFunctionGroup(
      this FunctionGroupSpecifier specifier,
      string functionGroupName)
    {
      return new FunctionGroup(specifier.ToFunctionGroupId(functionGroupName));
    }

    /// <summary>
    /// Adds the same function two times in a row and returns the result of the second AddFunction,
    /// so calls can be chained.
    /// </summary>
    public static FunctionGroup AddFunctionTwice(
      this FunctionGroup functionGroup,
      string functionName,
      AssignerRegularity? regularity = null,
      int? regular = null,
      int? index = null,
#pragma warning disable InconsistentNaming
      AssignerFunctionLocation location = AssignerFunctionLocation.Unknown)
#pragma warning restore InconsistentNaming
    {
      functionGroup.AddFunction(functionName, regularity, regular, index, location);
      return functionGroup.AddFunction(functionName, regularity, regular, index, location);
    }

    /// <summary>
    /// Overload taking a ready NetworkFunctionId; both entries use that same id.
    /// </summary>
    public static FunctionGroup AddFunctionTwice(
      this FunctionGroup functionGroup,
      NetworkFunctionId functionId)
    {
      functionGroup.AddFunction(functionId);
      return functionGroup.AddFunction(functionId);
    }
  }
}
