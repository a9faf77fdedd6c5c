using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using PRIRORA.IODevice;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assignment;
using Xunit;

namespace NetworkIO.Tests.SB_32_24ViewModels
{
    /// <summary>
    /// 074's view models as the Controller joins them: its two handlers registered as 062's App
    /// registers them, and each control named by its attribute after a parameter of 072's driver,
    /// whose value it then shows. The view models' constructors need WPF's dispatcher and do not run here.
    /// </summary>
    [Collection("Console")]
    public class ViewModelsTests
    {
        [Fact]
        public void TheControllersHandlersTakeTheClassificationsOfTheTwoDrivers()
        {
            var a = new SB_32_24_A_ClassificationHandler();
            var b = new SB_32_24_B_ClassificationHandler();

            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(new ClassificationsHandler[] { a, b });

            Assert.Equal(new Classification[] { new SB_32_24_A_DeviceClassification() }, a.HandledClassifications);
            Assert.Equal(new Classification[] { new SB_32_24_B_DeviceClassification() }, b.HandledClassifications);
        }

        private sealed class Host : IHostsDeviceParameters
        {
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("SB3224VmHost");
            public Families Family => default(Families);
            public bool CanBeWrittenTo => true;
        }

        /// <summary>A parameter set as 072's drivers build it from its lookup (composed once a process).</summary>
        private static EnumeratedParametersCollection<TId> Build<TId>() where TId : struct
        {
            Assert.True(NetworkIO.Tests.SB_32_24.DriverComposerTests.Composed.Value);
            return ParameterRangeBuilder.Instance.BuildParameters<TId>(new Host());
        }

        private static IEnumerable<string> Registered(Type parameterIds)
        {
            var built = typeof(ViewModelsTests).GetMethod(nameof(Build), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(parameterIds).Invoke(null, null);
            return ((IEnumerable<DeviceParameter>)built.GetType().GetProperty("Values").GetValue(built))
                .Where(parameter => parameter != null).Select(parameter => parameter.Name);
        }

        [Fact]
        public void EveryControlIsNamedAfterAParameterTheDriversBuild()
        {
            // 091's ComponentAssigner names a control's function "<enum type>.<member><suffix>".
            var ids = typeof(SB_32_24_A_ViewModel).Assembly.GetTypes()
                .SelectMany(type => type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                .Select(property => (AssignableControlAttribute)Attribute.GetCustomAttribute(property, typeof(AssignableControlAttribute)))
                .Where(control => control?.ParameterId != null)
                .Select(control => control.ParameterId).ToArray();
            var built = new HashSet<string>(ids.Select(id => id.GetType()).Distinct().SelectMany(Registered));
            var named = ids.Select(id => id.GetType() + "." + id).Distinct().ToArray();

            // The gain labels and the compensated model's attention summary have no device
            // parameter behind them.
            Assert.Equal(new[]
                {
                    "PRIRORA.SB_32_24.AnalogueInputParameterId.CompensatedLineInGainLabel",
                    "PRIRORA.SB_32_24.AnalogueInputParameterId.CompensatedMicInGainLabel",
                    "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LineGainLabel",
                    "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.MicGainLabel",
                    "PRIRORA.SB_32_24.CompensatedDeviceParameterId.AnyAttentionEngaged",
                },
                named.Where(name => !built.Contains(name)).OrderBy(name => name));
            Assert.True(named.Length > 50);
        }

        // View models are made without their constructors (WPF's dispatcher), as
        // AssignerControlViewModelTests does, and given the children their constructors would add.
        private static T Make<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static T With<T>(T target, string property, object value)
        {
            typeof(T).GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        [Fact]
        public void AChannelSwitchControlFollowsTheDevicesSwitchAtItsIndex()
        {
            // Channel switch 2 of the device at index 4: its source select parameter under the
            // controller and function id 050's DeviceController gives it (regular index + 1).
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
            var parameter = Build<ChannelSwitchInputParameterId>()[ChannelSwitchInputParameterId.SourceSelect];
            parameter.BuildNetParameter();
            Assert.NotNull(AssignerTests.TheAssigner);
            var controller = Profiler.Instance.BuildController(parameter.NetParameter,
                new FunctionIdFactory(AssignerRegularity.PerRemoteIODevice, 5, 2).BuildFunctionId(parameter.NetParameter));
            Assert.True(parameter.NetParameter.Attach((IMapsToParameter)controller, ControlLevel.Controller));
            var enabled = Make<LedSwitchAssignerControlViewModel>();
            var input = With(Make<ChannelSwitchInputViewModel>(), "Enabled", enabled);
            input.Index = 2;
            var switches = With(Make<ChannelSwitchesViewModel>(), "Inputs",
                new ReadOnlyObservableCollection<IChannelSwitchVm>(new ObservableCollection<IChannelSwitchVm> { input }));
            var device = With(With(Make<SB_32_24_A_ViewModel>(), "Index", 4), "ChannelSwitches", switches);

            using (var loader = new Loader(device, AssignerFunctionLocation.Here))
            using (var assigner = new ComponentAssigner(loader, false))
                assigner.AssignComponents();
            Assert.Equal(LedStatus.Off, enabled.LedStatus);

            ((SwitchDeviceParameter)parameter).ProcessNativeValue(true);
            Assert.Equal(LedStatus.On, enabled.LedStatus);
        }

        [Fact]
        public void ShowingTheOutputsWithNothingSelectedKeepsTheOutputSelectionUntilAReset()
        {
            // 021's outputs view calls (false, true, false) when it shows with no selection and
            // (false, true, true) when it hides.
            var channel = new SelectableChannel();
            foreach (IChannelsVm channels in new IChannelsVm[] { Make<ChannelsViewModel>(), Make<CompensatedChannelsViewModel>() })
            {
                channels.SelectedOutputChannel = channel;
                channels.SetSelectedChannel(false, true, false);
                Assert.Same(channel, channels.SelectedOutputChannel);
                channels.SetSelectedChannel(false, true, true);
                Assert.Null(channels.SelectedOutputChannel);
            }
        }

        /// <summary>A channel to select that holds no meter (which Mono cannot lay out).</summary>
        internal sealed class SelectableChannel : IChannelVm
        {
            public LabelDisplayViewModel Name => null;
            public int ChannelNumber { get; set; }
            public ValueDisplayStringViewModel Label => null;
            public LedSwitchAssignerControlViewModel ResetLabel => null;
        }
    }
}
