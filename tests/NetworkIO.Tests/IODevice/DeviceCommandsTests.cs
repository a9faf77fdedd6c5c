using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Diagnostics;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;
using NetworkIO.Tests.SolraLor;
using Xunit;

namespace NetworkIO.Tests.IODevice
{
    /// <summary>
    /// A device built on a host through the DeviceBuilder and integrated into the NetManager's
    /// environment; its per-device level holds NAME, PARAM and INTEGRITY, as the drivers' level
    /// registrar adds them when the host reports the device integrated.
    /// </summary>
    [Collection("Console")]
    public class DeviceCommandsTests
    {
        /// <summary>A device word of bit fields held in memory.</summary>
        internal sealed class Word : IParameterBitField
        {
            public ushort[] Values = new ushort[4];
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("TestWord");
            public Families Family => Families.None;
            public bool CanBeWrittenTo => true;
            public bool GetParameterValue(ushort index, out ushort value) { value = Values[index]; return true; }
            public bool SetParameterValue(ushort index, ushort value) { Values[index] = value; return true; }
        }

        [DeviceClassification("Test Box")]
        internal sealed class TestBox : DeviceDriverBase
        {
            private static readonly SeverityTraceSource trace = new SeverityTraceSource("TestBox");
            private readonly ushort index;
            private readonly OneBitDeviceParameter mute;

            public TestBox(IHostsDevices host, int index) : base(host)
            {
                this.index = (ushort)index;
                mute = new OneBitDeviceParameter(TheWord, 0, "Mute", false);
                FinishInit();
            }

            public static readonly Word TheWord = new Word();
            public override ushort IndexOnHost => index;
            public override SeverityTraceSource Trace => trace;
            public override SeverityTraceSource InfoTrace => trace;
            public override DeviceSettings Settings => FillDeviceSettings(new DeviceSettings());
            public override CommunicationsProtocol CommunicationsProtocol => null;
            public override string DeviceId => "TestBox-" + index;
            protected override void AttachDeviceParameters(Host netHost) => AttachParameter(mute);

            protected override void BuildAndRegisterIO(Host netHost)
            {
                var io = new DeviceIOCollection(new SubHost(netHost, 1, "Audio"), 1, 0, Signals.Audio);
                io.GetInput(0).AttachParameters(new DeviceParameter[] { new OneBitDeviceParameter(TheWord, 1, "Phantom", false) });
                AttachIO(io);
            }
        }

        private sealed class TestHost : DevicesHost, ICreatesDeviceDrivers
        {
            public TestHost() { AcceptsAttachments = true; }
            public override int Id => 7;
            public override string BuildDeviceName(DeviceDriverBase deviceDriver) => "Box " + (deviceDriver.IndexOnHost + 1);
            public Dictionary<Classification, Type> SupportedClassifications { get; } =
                new Dictionary<Classification, Type> { { new Classification("Test Box"), typeof(TestBox) } };
            public DeviceDriverBase CreateDeviceDriver(Type type, IHostsDevices host, int index) => new TestBox(host, index);
        }

        private sealed class Environment : IEnvironment
        {
            public Container Services { get; } = new Container();
        }

        internal static TestBox BuildIntegratedBox(int index)
        {
            var environment = new Environment();
            environment.Services.Register(SolraLorCommandsTests.Start());
            var host = new TestHost();
            host.HostedDevices.HostedDeviceIntegrated += (sender, e) =>
            {
                var level = Singleton<Interp>.Instance.FindOrAddLevel("TBOX" + e.DeviceDriver.IndexOnHost, "Test device");
                new IndexedDeviceNameCommand(e.DeviceDriver.Host, e.DeviceDriver.IndexOnHost, level);
                e.DeviceDriver.AddCommands(level);
            };
            var box = (TestBox)new DeviceBuilder(host).GetOrBuildDevice(index, host, typeof(TestBox), DeviceOrigin.Detected);
            Assert.True(box.IntegrateIntoEnvironment(environment));
            return box;
        }

        [Fact]
        public void AttachedDeviceIsNamedByItsHostAndNameAndParamReadAndSetIt()
        {
            var box = BuildIntegratedBox(2);

            string output = CmdInterpTests.Type("TBOX2 NAME\nTBOX2 PARAM -p mute -v true\nTBOX2 PARAM\n");

            Assert.Equal("Box 3", box.Name);
            Assert.Contains("Device at 2: \"Box 3\"", output);
            Assert.Contains("Set \"Mute\" to \"true\"", output);
            Assert.Contains("True", output.Substring(output.LastIndexOf("Mute", StringComparison.Ordinal)));
            Assert.Equal(1, TestBox.TheWord.Values[0]);
        }

        [Fact]
        public void IntegrityReportsWhetherTheDeviceHoldsTheRequestedValue()
        {
            BuildIntegratedBox(5);
            TestBox.TheWord.Values[1] = 0;

            string consistent = CmdInterpTests.Type("TBOX5 INTEGRITY\n");
            TestBox.TheWord.Values[1] = 1;
            string changedBehindItsBack = CmdInterpTests.Type("TBOX5 INTEGRITY\n");

            Assert.Contains(": True", consistent);
            Assert.Contains(": False", changedBehindItsBack);
        }

        [Fact]
        public void TheDefaultNameTokenGivesBackTheHostsName()
        {
            var box = BuildIntegratedBox(8);

            box.Name = "Stage Left";
            string renamed = CmdInterpTests.Type("TBOX8 NAME\n");
            box.Name = DeviceSettings.DefaultNameToken;

            Assert.Contains("Device at 8: \"Stage Left\"", renamed);
            Assert.Equal("Box 9", box.Name);
        }
    }
}
