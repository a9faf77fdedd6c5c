using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// Function groups assigned to control groups and swapped by an enum-driven group swapper (which
/// swaps through FunctionGroupSwapper); the control assignments are made by the group content
/// assigner thread on the process's one assigner.
/// </summary>
[Collection("Console")]
public class GroupSwapTests
{
    public enum Slot { First, Second, Unmapped }

    private static string WaitForText(string expected, ref string shown)
    {
        for (int i = 0; i < 100 && shown != expected; i++)
            Thread.Sleep(50);
        return shown;
    }

    [Fact]
    public void EnumValueSwapsItsGroupInAndAnUnmappedValueSwapsInTheBlankGroup()
    {
        Assert.NotNull(AssignerTests.TheAssigner);
        new ReadonlyStringAssignerFunction("SwapFuncA", AssignerRegularity.PerAssigner, 8, 0, "A");
        new ReadonlyStringAssignerFunction("SwapFuncB", AssignerRegularity.PerAssigner, 8, 0, "B");
        var selector = new EventEnumAssignerFunction<Slot>("SwapSelector", AssignerRegularity.PerAssigner, 8, 0, Slot.First, value => { });
        var control = new EventAssignerControl("SwapCtl", AssignerRegularity.PerAutomatic, 8, 0);
        string shown = null;
        control.DisplayChanged += (sender, e) => shown = (e as TextValueEventArgs)?.TxtValue;

        new FunctionGroup("SwapA", AssignerRegularity.PerAssigner, 8, 0).AddFunction("SwapFuncA");
        new FunctionGroup("SwapB", AssignerRegularity.PerAssigner, 8, 0).AddFunction("SwapFuncB");
        var parent = new FunctionGroup("SwapParent", AssignerRegularity.PerAssigner, 8, 0)
            .AddFunctionGroup("SwapA", swapPoint: "Slot");
        var controls = new ControlGroup("SwapCtls", AssignerRegularity.PerAutomatic, 8, 0)
            .AddControlGroup(new ControlGroup("SwapCtlInner", AssignerRegularity.PerAutomatic, 8, 0).AddControl("SwapCtl"));
        Singleton<GroupManager>.Instance.Assign(controls, parent);
        Assert.Equal("A", WaitForText("A", ref shown));

        new EnumDrivenGroupSwapper<Slot>(
            new NetworkFunctionId(selector.Id, AssignerFunctionLocation.Here), "_Swapper", "SwapParent", "Slot",
            new[] { new FunctionGroupSpecifier(AssignerRegularity.PerAssigner, 8, 0) },
            new[]
            {
                new EnumDrivenGroupSwapper<Slot>.FunctionDetails(Slot.First, "SwapA"),
                new EnumDrivenGroupSwapper<Slot>.FunctionDetails(Slot.Second, "SwapB")
            });
        selector.SendEnumValueToDisplays(Slot.Second);
        Assert.Equal("B", WaitForText("B", ref shown));

        selector.SendEnumValueToDisplays(Slot.Unmapped);
        Assert.Equal(new[] { FunctionGroup.BlankFunctionGroupId }, parent.GetContainedFunctionGroupIds());
    }
}
