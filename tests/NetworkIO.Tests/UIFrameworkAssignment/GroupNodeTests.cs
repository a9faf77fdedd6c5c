using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using UIFramework.Assignment;
using Xunit;

namespace NetworkIO.Tests.UIFrameworkAssignment
{
    /// <summary>
    /// An assignment tree becomes nested control and function groups through GroupNodeExtensions;
    /// assigned by 003's GroupManager, each control shows the function in its place, and a control
    /// node without a function holds GroupBuilder's no-function place.
    /// </summary>
    [Collection("Console")]
    public class GroupNodeTests
    {
        private const AssignerRegularity Ctl = AssignerRegularity.PerAutomatic, Fn = AssignerRegularity.PerAssigner;

        [Fact]
        public void TreeBecomesNestedGroupsWhoseControlsShowTheirFunctions()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            new ReadonlyStringAssignerFunction("NodeFuncB", Fn, 14, 0, "B");
            new EventAssignerControl("NodeCtlA", Ctl, 14, 0);
            var control = new EventAssignerControl("NodeCtlB", Ctl, 14, 0);
            string shown = null;
            control.DisplayChanged += (sender, e) => shown = (e as TextValueEventArgs)?.TxtValue;

            var inner = new GroupNode(new ControlGroupId("NodeCtlsInner", Ctl, 14, 0), new FunctionGroupId("NodeFuncsInner", Fn, 14, 0));
            inner.AddChild(new ControlNode(new ControlId("NodeCtlA", Ctl, 14, 0)));
            inner.AddChild(new ControlNode(new ControlId("NodeCtlB", Ctl, 14, 0), new NetworkFunctionId("NodeFuncB", Fn, 14, 0)));
            var root = new GroupNode(new ControlGroupId("NodeCtls", Ctl, 14, 0), new FunctionGroupId("NodeFuncs", Fn, 14, 0));
            root.AddChild(inner);
            var controls = new ControlGroup(root.ControlGroupId);
            var functions = new FunctionGroup(root.FunctionGroupId);
            root.AddChildrenTo(controls, functions);
            Singleton<GroupManager>.Instance.Assign(controls, functions);

            for (int i = 0; i < 100 && shown != "B"; i++)
                Thread.Sleep(50);
            Assert.Equal("B", shown);
            Assert.Equal(new[] { GroupBuilder.NoFunctionId, new NetworkFunctionId("NodeFuncB", Fn, 14, 0) },
                Singleton<GroupManager>.Instance.FindFunctionGroup(inner.FunctionGroupId).GetFunctionIds());
        }
    }
}
