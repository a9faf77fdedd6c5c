using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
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

        [Fact]
        public void ValueNameControlShowsTheNameOfTheDevicesInputModeAsTheChannelsCompareIt()
        {
            // The controller 085's composer registers for a device's analogue input mode.
            Assert.True(NetworkIO.Tests.TempestDanteGenericControl.DriverComposerTests.Composed.Value);
            var device = new NetworkIO.Tests.GenericControl.GenericControlTests.Device<PRIRORA.WelveZo.AnalogueInputMode> { Name = "VmInputMode" };
            var parameter = new EnumParameter<PRIRORA.WelveZo.AnalogueInputMode>(device.Name, device);
            var controller = Profiler.Instance.BuildController(parameter, new FunctionId(device.Name, AssignerRegularity.PerRemoteIODevice, 31, 0));
            Assert.True(parameter.Attach(Assert.IsType<EnumParameterController<PRIRORA.WelveZo.AnalogueInputMode>>(controller), ControlLevel.Controller));
            var viewModel = Make<GenericEnumValueNameAssignerControlViewModel>();
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            using (var scope = new AssignerScope { Regularity = AssignerRegularity.PerRemoteIODevice, Regular = 31, NamePrefix = "Vm." })
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> { { viewModel, "Mode" } });
            }
            viewModel.AssignControlToFunction(new NetworkFunctionId(device.Name, AssignerRegularity.PerRemoteIODevice, 31, 0, AssignerFunctionLocation.Here));
            device.Update(PRIRORA.WelveZo.AnalogueInputMode.Line);

            Assert.Equal(AnalogueInputMode.Line.ToString(), viewModel.ValueName);
            Assert.Contains(nameof(viewModel.ValueName), changed);
            device.Update(PRIRORA.WelveZo.AnalogueInputMode.Mic);
            Assert.Equal(AnalogueInputMode.Mic.ToString(), viewModel.ValueName);
        }
    }
}
