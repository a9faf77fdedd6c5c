/*
 * Base for building control and function groups: BuildGroups runs four steps in a fixed order, two
 * abstract and two optional overrides. Static helpers expand ranges of regulars and indices into
 * specifier sequences, taking missing regular bounds from AssignerRegularityHelper for the given
 * regularity. Exported ids name placeholder functions, and a lock-guarded static cache hands out
 * one no-function group per size, shared by every builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Utils.Attributes;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

// ReSharper disable MemberHidesStaticFromOuterClass

namespace PRIRORA.AssignerGroups
{
  [Export]
  public abstract class GroupBuilder
  {
    [ExportMember]
    public static readonly NetworkFunctionId NoFunctionId =
      new NetworkFunctionId("No Function",
        AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.Unknown);

    [ExportMember]
    public static readonly NetworkFunctionId LedOnId =
      new NetworkFunctionId("LedOn",
        AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.Unknown);

    [ExportMember]
    public static readonly NetworkFunctionId LedOffId =
      new NetworkFunctionId("LedOff",
        AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.Unknown);

    /// <summary>
    /// Cache keyed by the number of NoFunctionId entries; each size is built once and the same
    /// FunctionGroup instance is returned to all later callers.
    /// </summary>
    private static readonly Dictionary<int, FunctionGroup> noFunctionGroups = new Dictionary<int, FunctionGroup>();
    private static readonly object noFunctionGroupsLock = new object();

    /// <summary>
    /// Steps run in this fixed order on every call, so calling BuildGroups twice repeats all four.
    /// </summary>
    public void BuildGroups()
    {
      BuildHelperFunctions();
      BuildControlGroups();
      BuildFunctionGroups();
      BuildSelectionFunctions();
    }

    protected abstract void BuildControlGroups();

    protected abstract void BuildFunctionGroups();

    protected virtual void BuildSelectionFunctions()
    {
    }

    protected virtual void BuildHelperFunctions()
    {
    }

    protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(
      AssignerRegularity regularity,
      int regular,
      int minIndex = 0,
      int? maxIndex = null)
    {
      // With no maxIndex only minIndex is produced; otherwise the range is inclusive, e.g.
      // minIndex 2 and maxIndex 4 give count 3 (indices 2, 3, 4). A maxIndex below minIndex minus
      // one gives a negative count and Enumerable.Range throws ArgumentOutOfRangeException.
      var count = maxIndex.HasValue ? 1 + maxIndex.Value - minIndex : 1;
      return Enumerable.Range(minIndex, count).
        Select(index => new ControlGroupSpecifier(regularity, regular, index));
    }

    protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(
      AssignerRegularity regularity,
      int? minRegular = null,
      int? maxRegular = null,
      int minIndex = 0,
      int? maxIndex = null)
    {
      // Null bounds fall back to the regularity's full range; regulars are inclusive and each is
      // expanded by the index overload, so regulars 1..2 with indices 0..1 yield four specifiers,
      // grouped by regular first.
      int minReg = minRegular ?? AssignerRegularityHelper.Min(regularity);
      int maxReg = maxRegular ?? AssignerRegularityHelper.Max(regularity);
      int count = 1 + maxReg - minReg;
      return Enumerable.Range(minReg, count).
        SelectMany(regular => GetControlGroupSpecifiers(regularity, regular, minIndex, maxIndex));
    }

    protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(
      AssignerRegularity regularity,
      int regular,
      int minIndex = 0,
      int? maxIndex = null)
    {
      var count = maxIndex.HasValue ? 1 + maxIndex.Value - minIndex : 1;
      return Enumerable.Range(minIndex, count).
        Select(index => new FunctionGroupSpecifier(regularity, regular, index));
    }

    protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(
      AssignerRegularity regularity,
      IEnumerable<int> regulars,
      int minIndex = 0,
      int? maxIndex = null)
    {
      // Regulars may be any sequence, including gaps or repeats; each is expanded in the order
      // given, and repeats give repeated specifiers.
      return regulars.
        SelectMany(regular => GetFunctionGroupSpecifiers(regularity, regular, minIndex, maxIndex));
    }

    protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(
      AssignerRegularity regularity,
      int? minRegular = null,
      int? maxRegular = null,
      int minIndex = 0,
      int? maxIndex = null)
    {
      int minReg = minRegular ?? AssignerRegularityHelper.Min(regularity);
      int maxReg = maxRegular ?? AssignerRegularityHelper.Max(regularity);
      int count = 1 + maxReg - minReg;
      return GetFunctionGroupSpecifiers(regularity,
        Enumerable.Range(minReg, count),
        minIndex,
        maxIndex);
    }

    protected static FunctionGroup GetNoFunctionGroup(int numNoFunctions)
    {
      FunctionGroup retVal;
      // The lock makes lookup and insertion one step, so concurrent callers asking for the same
      // size get one instance; a size of zero gives an empty group.
      lock (noFunctionGroupsLock)
      {
        if (!noFunctionGroups.TryGetValue(numNoFunctions, out retVal))
        {
          retVal = new FunctionGroup(name: "NoFunctionsGroup" + numNoFunctions,
            regularity: AssignerRegularity.NotSet,
            regular: 0,
            index: 0);
          for (var numNoFunctionsLeft = 0; numNoFunctionsLeft < numNoFunctions; numNoFunctionsLeft++)
          {
            retVal.AddFunction(NoFunctionId);
          }
          noFunctionGroups.Add(numNoFunctions, retVal);
        }
      }
      return retVal;
    }
  }
}
