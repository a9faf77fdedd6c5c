using System;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assignment;
using Xunit;

namespace NetworkIO.Tests.UIFrameworkAssignment
{
    public enum FanParameterId { Status }

    [Collection("Console")]
    public class ComponentAssignerTests
    {
        // The WPF view model constructor cannot run under Mono (see AssignerControlViewModelTests).
        private static LabelDisplayViewModel Label()
        {
            return (LabelDisplayViewModel)FormatterServices.GetUninitializedObject(typeof(LabelDisplayViewModel));
        }

        [ScopeNamePrefix("Box.")]
        [ScopeRegularity(AssignerRegularity.PerAssigner)]
        private sealed class BoxViewModel
        {
            [ScopeRegularSpecifierProperty]
            public int Regular { get; set; } = 12;

            [AssignableControl("Name", "BoxName")]
            public LabelDisplayViewModel Name { get; set; } = Label();

            [AssignableComponent("Fans")]
            public FanViewModel[] Fans { get; } = { new FanViewModel { Number = 1 }, new FanViewModel { Number = 2 } };
        }

        [ScopeNamePrefix("Fan.")]
        private sealed class FanViewModel
        {
            [ScopeIndexSpecifierProperty]
            public int Number { get; set; }

            [AssignableControl("Status", FanParameterId.Status, ".Text")]
            public LabelDisplayViewModel Status { get; } = Label();
        }

        private static void AssignComponents(object viewModel, bool throwOnUnassignable)
        {
            using (var loader = new Loader(viewModel, AssignerFunctionLocation.Here))
            using (var assigner = new ComponentAssigner(loader, throwOnUnassignable))
                assigner.AssignComponents();
        }

        [Fact]
        public void AnnotatedControlsAndComponentsAreAssignedToTheirFunctionsAndShowTheirValues()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            new ReadonlyStringAssignerFunction("BoxName", AssignerRegularity.PerAssigner, 12, 0, "Stage box");
            var fanStatus = new ReadonlyStringAssignerFunction(
                "NetworkIO.Tests.UIFrameworkAssignment.FanParameterId.Status.Text", AssignerRegularity.PerAssigner, 12, 2, "");
            var box = new BoxViewModel();

            AssignComponents(box, true);
            fanStatus.SendValue("Fan 2 OK");

            Assert.Equal("Stage box", box.Name.Label);
            Assert.Equal("Box.Fan.Status", box.Fans[1].Status.EventAssignerControl.Name);
            Assert.Equal("Fan 2 OK", box.Fans[1].Status.Label);
            Assert.Null(box.Fans[0].Status.Label);
        }

        [Fact]
        public void AControlNeverCreatedThrowsOnlyWhenAskedTo()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var box = new BoxViewModel { Regular = 13, Name = null };

            Assert.Throws<InvalidOperationException>(() => AssignComponents(box, true));
            AssignComponents(box, false);

            Assert.Equal("Box.Fan.Status", box.Fans[0].Status.EventAssignerControl.Name);
        }
    }
}
