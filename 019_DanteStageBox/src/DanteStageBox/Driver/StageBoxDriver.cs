/*
 * Base driver for Dante stage boxes. It builds each kind of IO a model declares, wires per-channel
 * parameters into device-wide aggregates, and keeps the device name parameter in step with the
 * network host name. BuildAndRegisterIO drives the build and reads counts from the subclass's
 * specification attribute. The audio build is followed by registration of input, mute and clip
 * parameters. HandleEnvironmentChanged links the name. Parameters are fetched from ParametersById
 * by the same ids that DeviceParameterFactoryLookup maps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;


namespace DanteStageBox.Driver
{
    internal abstract class StageBoxDriver : DanteDeviceDriver<DeviceParameterId>
    {
        /// <summary>
        /// Static, so every stage box driver shares one trace source.
        /// </summary>
        static readonly SeverityTraceSource trace = SeverityTraceSource.Build<StageBoxDriver>(true);
        readonly MenuItem resources;
        /// <summary>
        /// Uses the enum's numeric value as the sub-host index and its name as the label; for
        /// example, IoComponent.Fan gives index 4 and the name "Fan".
        /// </summary>
        static SubHost CreateSubHost(IoComponent component, Host host)
        {
            return new SubHost(host, (ushort)component, component.ToString());
        }

        internal StageBoxDriver(IHostsDevices host, ushort indexOnHost, MenuItem resources)
            : base(host, indexOnHost, resources.ProcessDevice)
        {
            // Stored before FinishInit, so any member of this class reached from it already sees
            // the resources.
            this.resources = resources;
            FinishInit();
        } 

        public override SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }

        public override PRIRORA.NetworkTypes.IODevice.DeviceSettings Settings
        {
            get
            {
                // Builds a fresh DeviceSettings on every read and lets FillDeviceSettings fill it.
                return FillDeviceSettings(new PRIRORA.NetworkTypes.IODevice.DeviceSettings());
            }
        }

        protected override void HandleEnvironmentChanged()
        {
            // Base handling runs first; then the name link is made with whatever host is current
            // at that point.
            base.HandleEnvironmentChanged();
            AttachHostName();
        }

        protected override void BuildAndRegisterIO(Host netHost)
        {
            // Runs the five builders in a fixed order and only then the base step. A failed attach
            // in any builder throws and skips the rest, including the base call.
            BuildAudioIO(netHost);
            BuildGpiIO(netHost);
            BuildTemperatureSensors(netHost);
            BuildPsus(netHost);
            BuildFans(netHost);
           
            base.BuildAndRegisterIO(netHost);
        }

        void BuildAudioIO(Host host)
        {
            // Skips audio entirely when the specification declares no audio IO, so no input, mute
            // or clip registration happens either.
            if (!DeviceSpecificationAttribute.GetValue(this, d => d.AnyAudioIO))
            {
                return;
            }
            FormStack builder = new FormStack(resources)
                                 {
                                     InputCount = DeviceSpecificationAttribute.GetValue(this, d => d.AudioInputCount),
                                     OutputCount = DeviceSpecificationAttribute.GetValue(this, d => d.AudioOutputCount)
                                 };

            // Declared outside the using block so the collection can still be used for parameter
            // registration after the builder is disposed.
            DeviceIOCollection ios;

            using (builder)
            {
                ios = new DeviceIOCollection(CreateSubHost(IoComponent.Audio, host), builder);

                if (!AttachIO(ios))
                {
                    // An attach that returns false aborts the whole build with an
                    // ApplicationException. The same rule holds for every IO kind below.
                    throw new ApplicationException();
                }
            }

            // Registration runs only after a successful attach. For an 8 x 8 box it gives 8 inputs
            // the shared input parameters and feeds 16 mute switches to the mute aggregates.
            RegisterInputParameters(ios);
            RegisterMuteParameters(ios);
            RegisterClipParameters(ios);
        }

        void BuildGpiIO(Host host)
        {
            // GPI IO is only attached; no parameters are registered for it.
            if (!DeviceSpecificationAttribute.GetValue(this, d => d.AnyGpiIO))
            {
                return;
            }

            DockingPaneSite builder = new DockingPaneSite(resources) {
                                                       InputCount = DeviceSpecificationAttribute.GetValue(this, d => d.GpiInputCount), 
                                                       OutputCount = DeviceSpecificationAttribute.GetValue(this, d => d.GpiOutputCount)
                                                 };
            
            using (builder)
            {
                DeviceIOCollection ios = new DeviceIOCollection(CreateSubHost(IoComponent.Gpi, host), builder);
                
                if (!AttachIO(ios))
                {
                    throw new ApplicationException();
                }

            }
        }

        void BuildTemperatureSensors(Host host)
        {
            // Temperature sensors, PSUs and fans are gated on a non-zero count rather than a flag;
            // a count of 0 builds nothing for that kind.
            ushort ioCount = DeviceSpecificationAttribute.GetValue(this, d => d.TemperatureSensorCount);

            if (ioCount != 0)
            {
                using (EmulatorContext.ActivatorService builder = new EmulatorContext.ActivatorService() {Count = ioCount, Resources = resources}
                    )
                {
                    DeviceIOCollection ios = new DeviceIOCollection(CreateSubHost(IoComponent.Temperature, host), builder);

                    if (!AttachIO(ios))
                    {
                        throw new ApplicationException();
                    }
                }
            }
        }

        void BuildPsus(Host host)
        {
            ushort ioCount = DeviceSpecificationAttribute.GetValue(this, d => d.PsuCount);

            if (ioCount != 0)
            {
                using (NetworkTable.DirectoryLayout builder = new NetworkTable.DirectoryLayout() {Count = ioCount, Resources = resources}
                    )
                {
                    DeviceIOCollection ios = new DeviceIOCollection(CreateSubHost(IoComponent.Psu, host), builder);

                    if (!AttachIO(ios))
                    {
                        throw new ApplicationException();
                    }
                }
            }
        }

        void BuildFans(Host host)
        {
            ushort ioCount = DeviceSpecificationAttribute.GetValue(this, d => d.FanCount);

            if (ioCount != 0)
            {
                using (FanIO.Builder builder = new FanIO.Builder() { Count = ioCount, Resources = resources }
                    )
                {
                    DeviceIOCollection ios = new DeviceIOCollection(CreateSubHost(IoComponent.Fan, host), builder);

                    if (!AttachIO(ios))
                    {
                        throw new ApplicationException();
                    }
                }
            }
        }

        IntParameter SignalNatPerNodeParameter
        {
            get
            {
                // Reads the device-wide parameter and unwraps its network parameter; the as-cast
                // yields null if that parameter is of another type.
                DeviceParameter parameter = ParametersById[DeviceParameterId.SignalNatPerNodeForAudio];
                return parameter.NetParameter as IntParameter;
            }
        }

        BoolParameter PlayOutAargeneratorParameter
        {
            get
            {
                DeviceParameter parameter = ParametersById[DeviceParameterId.PlayOutAargenerator];
                return parameter.NetParameter as BoolParameter;
            }
        }


        void RegisterInputParameters(DeviceIOCollection ios)
        {
            IntParameter sigNatParameterPerNode = SignalNatPerNodeParameter;
            BoolParameter playOutAargenTrackParameter = PlayOutAargeneratorParameter;
            
            // Cast throws if any audio input is not a LineEditor. Each input receives the same two
            // device-wide parameter objects.
            foreach (LineEditor input in (ios.Inputs.Cast<LineEditor>()))
            {
                input.BatchBuildTextFile(sigNatParameterPerNode);
                input.BatchBuildConfig(playOutAargenTrackParameter);
            }
        }

        void RegisterMuteParameters(DeviceIOCollection ios)
        {
            // Input mute switches come first and output ones follow, all in one array. MuteState
            // and MutedFlag both aggregate this same array.
            SwitchDeviceParameter[] switchParameters = Enumerables.Flatten(new IEnumerable<SwitchDeviceParameter>[] { ios.Inputs.Cast<LineEditor>().Select(r => r.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.InputMuteState)), ios.Outputs.Cast<ServerLayout>().Select(r => r.GetDeviceParameter<SwitchDeviceParameter>(AnalogueOutputParameterId.OutputMuteState)) }).ToArray();
            ((MultiSwitchStateDeviceParameter) ParametersById[DeviceParameterId.MuteState]).RegisterSwitchParameters(switchParameters);
            ((LogicalOrDeviceParameter) ParametersById[DeviceParameterId.MutedFlag]).RegisterSwitchParameters(switchParameters);
        }

        void RegisterClipParameters(DeviceIOCollection ios)
        {
            LogicalOrDeviceParameter logicalOrParameter = ParametersById[DeviceParameterId.ClipOverloadFlag] as LogicalOrDeviceParameter;
            // OfType skips inputs and outputs that are not meterable instead of throwing. The
            // overload flags of the rest feed the ClipOverloadFlag aggregate.
            BoolDeviceParameter[] switchParameters = (Enumerables.Flatten(new IEnumerable<DeviceIO>[] { ios.Inputs, ios.Outputs }).OfType<IMeterable>().Select(r => r.SignalOverloadFlagParameter)).Cast<BoolDeviceParameter>().ToArray();
            logicalOrParameter.RegisterSwitchParameters(switchParameters);
        }

        void AttachHostName()
        {
            Host host = NetHost;

            // Without a network host there is nothing to listen to, so no handler is added and no
            // name is pushed.
            if (host == null)
            {
                return;
            }

            host.NameChanged += HostNameChanged;
            // Pushes the current name at once so the parameter does not wait for the first change
            // event.
            UpdateDeviceName();
        }

        void UpdateDeviceName()
        {
            Host host = NetHost;

            if(host == null)
            {
                return;
            }

            StringDeviceParameter nameParameter = ParametersById[DeviceParameterId.DeviceName] as StringDeviceParameter;
            // The driver's Name is written into the DeviceName parameter; the host is only checked
            // for presence.
            nameParameter.ProcessNativeValue(Name);
        }

        void HostNameChanged(object sender, NameChangedEventArgs e)
        {
            // Ignores the event arguments and rereads the name through UpdateDeviceName, which
            // also handles a missing host.
            UpdateDeviceName();
        }

        /// <summary>
        /// Values start at 1 and are set explicitly because CreateSubHost turns them into sub-host
        /// indices.
        /// </summary>
        enum IoComponent
        {
            Audio = 1,Gpi = 2, Temperature = 3, Fan = 4, Psu = 5
        }
    }
}
