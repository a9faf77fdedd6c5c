using System;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The local assigner as the Controller builds one (ControllerAssigner: dictionary sizes, no
/// latency manager, multi-threaded input). Only one assigner may exist in a process, so all the
/// tests share it.
/// </summary>
[Collection("Console")]
public class AssignerTests
{
    private sealed class ProgramAssigner : LocalAssigner
    {
        public ProgramAssigner() : base(256, 256, null, false)
        {
        }
    }

    internal static readonly Assigner TheAssigner = Assigner.TheAssigner ?? new ProgramAssigner();

    private static string Type(string input)
    {
        return CmdInterpTests.Type(input);
    }

    [Fact]
    public void AssignedControlPassesValueToFunctionAndBack()
    {
        var variable = new AssignerVariable<int>("RoundTrip", AssignerFunctionLocation.Here);
        int received = 0;
        variable.OnValueChanged += (name, value) => received = value;
        var control = new EventAssignerControl("RoundTripControl", AssignerRegularity.PerAutomatic, 1, 0);
        object displayed = null;
        control.DisplayChanged += (sender, e) => displayed = (e as GenericValueEventArgs)?.Value;

        TheAssigner.AssignByName(control, "RoundTrip_Function", AssignerRegularity.PerAssigner, 0, 0, AssignerFunctionLocation.Here);
        control.Send(new GenericValueEventArgs(5));
        variable.Value = 7;

        Assert.Equal(5, received);
        Assert.Equal(7, displayed);
    }

    [Fact]
    public void AssignerCommandsListFunctionsAndControls()
    {
        new ReadonlyStringAssignerFunction("ListedFunction", AssignerRegularity.PerAssigner, 3, 0, "text");
        var control = new EventAssignerControl("ListedControl", AssignerRegularity.PerAutomatic, 4, 0);
        TheAssigner.AssignByName(control, "ListedFunction", AssignerRegularity.PerAssigner, 3, 0, AssignerFunctionLocation.Here);

        string functions = Type("ASSigner LFuncs -n ListedF\n");
        string controls = Type("ass lcons -n Listed\n");

        Assert.Contains("ListedFunction", functions);
        Assert.DoesNotContain("LedOff", functions);
        Assert.Contains("ListedControl", controls);
        Assert.Contains("ListedFunction", controls);
    }

    [Fact]
    public void AssignCommandAssignsTheNamedFunctionToTheNamedControl()
    {
        new ReadonlyStringAssignerFunction("TypedFunction", AssignerRegularity.PerAssigner, 5, 0, "typed");
        var control = new EventAssignerControl("TypedControl", AssignerRegularity.PerAutomatic, 5, 0);
        object displayed = null;
        control.DisplayChanged += (sender, e) => displayed = (e as TextValueEventArgs)?.TxtValue;

        string output = Type("ass assign TypedFunction PerAssigner 5 0 Here TypedControl PerAutomatic 5 0 Here\n");

        Assert.Contains("Function to assign: [TypedFunction PerAssigner 5 0 Here]", output);
        Assert.Equal("typed", displayed);
    }

    [Fact]
    public void AssignCommandWithAValueThatDoesNotParseAssignsNothing()
    {
        new ReadonlyStringAssignerFunction("MistypedFunction", AssignerRegularity.PerAssigner, 0, 0, "regular 0");
        var control = new EventAssignerControl("MistypedControl", AssignerRegularity.PerAutomatic, 6, 0);
        object displayed = null;
        control.DisplayChanged += (sender, e) => displayed = (e as TextValueEventArgs)?.TxtValue;

        string output = Type("ass assign MistypedFunction PerAssigner six 0 Here MistypedControl PerAutomatic 6 0 Here\n");

        Assert.Contains("One or more argument values could not be parsed.", output);
        Assert.Null(displayed);
    }

    [Fact]
    public void LegendControlShownAValueBeforeAnyPrepareClearsItsLabel()
    {
        var control = new LegendOrLabelEventAssignerControl("UnpreparedLegendControl", AssignerRegularity.PerAutomatic, 10, 0);
        string label = null;
        control.LegendOrLabelChanged += (sender, e) => label = e.TxtValue;

        control.Display(new TextValueEventArgs("early"));

        Assert.Equal(string.Empty, label);
    }

    [Fact]
    public void DisabledFunctionDropsControlInputUntilEnabledAgain()
    {
        var chosen = new System.Collections.Generic.List<AssignerLatencyMode>();
        var function = new EventEnumAssignerFunction<AssignerLatencyMode>("Mode", AssignerRegularity.PerAssigner, 9, 0,
            AssignerLatencyMode.Normal, chosen.Add);
        var control = new EventAssignerControl("ModeControl", AssignerRegularity.PerAutomatic, 9, 0);
        TheAssigner.Assign(control, function);

        function.SetEnable(FunctionEnableState.Disabled);
        control.Send(new EnumValueEventArgs<AssignerLatencyMode>(AssignerLatencyMode.SustainedLowWhenThingsChange));
        function.SetEnable(FunctionEnableState.Enabled);
        control.Send(new EnumValueEventArgs<AssignerLatencyMode>(AssignerLatencyMode.AlwaysSustainedLow));

        Assert.Equal(AssignerLatencyMode.AlwaysSustainedLow, Assert.Single(chosen));
    }
}
