using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace NetworkIO.Tests.UIFrameworkAssigner
{
    [Collection("Console")]
    public class AssignerControlViewModelTests
    {
        // A view model's constructor takes Application.Current's dispatcher, and Mono has no
        // PresentationFramework: the model is made without it, as it does no UI work here.
        private static T Make<T>() where T : class
        {
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
        }

        [Fact]
        public void ViewModelBuiltInScopeShowsItsFunctionsValueAndSendsTheUsersChoice()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var chosen = new List<AssignerLatencyMode>();
            var function = new EventEnumAssignerFunction<AssignerLatencyMode>("VmLatency", AssignerRegularity.PerAssigner, 11, 0,
                AssignerLatencyMode.Normal, chosen.Add);
            var viewModel = Make<EnumAssignerControlViewModel<AssignerLatencyMode>>();

            using (var scope = new AssignerScope { Regularity = AssignerRegularity.PerAutomatic, Regular = 11, NamePrefix = "Vm." })
            using (var inner = scope.Extend("Latency."))
            {
                inner.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> { { viewModel, "Mode" } });
            }
            viewModel.AssignControlToFunction(new NetworkFunctionId("VmLatency", AssignerRegularity.PerAssigner, 11, 0, AssignerFunctionLocation.Here));
            function.SendEnumValueToDisplays(AssignerLatencyMode.SustainedLowWhenThingsChange);
            viewModel.Send(AssignerLatencyMode.AlwaysSustainedLow);

            Assert.Equal("Vm.Latency.Mode", viewModel.EventAssignerControl.Name);
            Assert.Equal(AssignerLatencyMode.SustainedLowWhenThingsChange, viewModel.Value);
            Assert.Equal(AssignerLatencyMode.AlwaysSustainedLow, Assert.Single(chosen));
        }
    }
}
