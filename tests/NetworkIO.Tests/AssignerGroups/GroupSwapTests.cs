using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// Function groups assigned to control groups, swapped by a FunctionGroupSwapper as the group
/// selection and LED/enum driven swappers use it; the assignments are made by the group content
/// assigner thread on the process's one assigner.
/// </summary>
[Collection("Console")]
public class GroupSwapTests
{
    private static string WaitForText(string expected, ref string shown)
    {
        for (int i = 0; i < 100 && shown != expected; i++)
            Thread.Sleep(50);
        return shown;
    }

    [Fact]
    public void SwapperSwapsGroupIntoSwapPointAndTheControlFollows()
    {
        Assert.NotNull(AssignerTests.TheAssigner);
        new ReadonlyStringAssignerFunction("SwapFuncA", AssignerRegularity.PerAssigner, 7, 0, "A");
        new ReadonlyStringAssignerFunction("SwapFuncB", AssignerRegularity.PerAssigner, 7, 0, "B");
        var control = new EventAssignerControl("SwapCtl", AssignerRegularity.PerAutomatic, 7, 0);
        string shown = null;
        control.DisplayChanged += (sender, e) => shown = (e as TextValueEventArgs)?.TxtValue;

        new FunctionGroup("SwapA", AssignerRegularity.PerAssigner, 7, 0).AddFunction("SwapFuncA");
        var groupB = new FunctionGroup("SwapB", AssignerRegularity.PerAssigner, 7, 0).AddFunction("SwapFuncB");
        var parent = new FunctionGroup("SwapParent", AssignerRegularity.PerAssigner, 7, 0)
            .AddFunctionGroup("SwapA", swapPoint: "Slot");
        var controls = new ControlGroup("SwapCtls", AssignerRegularity.PerAutomatic, 7, 0)
            .AddControlGroup(new ControlGroup("SwapCtlInner", AssignerRegularity.PerAutomatic, 7, 0).AddControl("SwapCtl"));

        Singleton<GroupManager>.Instance.Assign(controls, parent);
        Assert.Equal("A", WaitForText("A", ref shown));

        var swapper = new FunctionGroupSwapper();
        swapper.AddGroups("Slot", new[] { new FunctionGroupSwapper.SwapFunctionGroupIdPair(parent.Id, groupB.Id) });
        swapper.Swap();

        Assert.Equal("B", WaitForText("B", ref shown));
        Assert.Equal(new[] { groupB.Id }, parent.GetContainedFunctionGroupIds());
    }
}
