#region Using

using System.Linq;
using DanteFacade;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Parameter;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;

#endregion

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Base device driver for DSB device with analogue inputs which have adjustable gain.
    /// </summary>
    internal abstract class ControlService : BuilderStack<CompensatedDeviceParameterId>, IProvidesAnalogueGainConditioning
    {
        #region Construction and Destruction
        /// <summary>
        /// Appended to the converted device ID, so the compensated driver's ID differs from the
        /// plain driver's ID for the same device.
        /// </summary>
        internal const string DriverIdSuffix = ".Comp";

        /// <summary>
        /// Initialises a new instance of the <see cref="ControlService"/> class.
        /// </summary>
        protected ControlService(DeviceDriverConstructionArgs args, DanteChannelRanges ranges)
            : base(args, ranges)
        {
            // do nothing
        } // end construction


        #endregion

        #region functions

        /// <summary>
        /// builds the driver identifier from a device identifier
        /// </summary>
        /// <param name="danteDeviceId">the device identifier</param>
        /// <returns></returns>
        internal static string BuildDriverId(DeviceId danteDeviceId)
        {
            // For example, a converted ID of X becomes X.Comp.
            return DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(danteDeviceId) + DriverIdSuffix;
        }

        /// <summary>
        /// provides the driver identifier based on a device identifier
        /// </summary>
        /// <param name="danteDeviceId"></param>
        /// <returns></returns>
        protected override string BuildDeviceId(DeviceId danteDeviceId)
        {
            return BuildDriverId(danteDeviceId);
        }
        #endregion
        #region Properties

        /// <summary>
        /// gets the line output level device parameter.
        /// </summary>
        /// <value>The operating level.</value>
        public IntDeviceParameter OperatingLevel
        {
            get
            {
                // Read through the shared lookup; supplied as the operating-level modifier to
                // every input's gain handlers.
                return GetDeviceParameter<IntDeviceParameter>(
                    CompensatedDeviceParameterId.OperatingLevel);
            } // end get
        } // end property

        /// <summary>
        /// gets the PadEnable parameter.
        /// </summary>
        /// <value>The pad enable switch.</value>
        public SwitchDeviceParameter AutoPadEnable
        {
            get
            {
                // Read through the shared lookup; supplied as the pad modifier to every input.
                return GetDeviceParameter<SwitchDeviceParameter>(
                    CompensatedDeviceParameterId.PadEnable);
            } // end get
        } // end property

        #endregion

        #region Methods

        #region Methods (override)

        /// <summary>
        /// This method is overridden to implement the fact that the gain controls must be configured to have a 
        /// range taking into account the presence or otherwise of PAD and line level switches.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            // The base call must run first so that the input collection exists before the gain
            // ranges are configured.
            base.BuildAndRegisterIO(netHost);

            DeviceIOCollection inputs = GetDeviceIOCollection(SubHostId.Input);

            // Every registered input must be castable to ServerInvoker, or this cast throws.
            inputs.Inputs.Cast<ServerInvoker>().CloseToolbar(
                this);

            // Runs after the gain configuration; it relies on every input being a compensated
            // channel.
            SelectGroup(inputs);
        }

        /// <summary>
        /// Registers the switch parameters of the compensated inputs with the logical-OR device parameter.
        /// </summary>
        /// <param name="inputs"></param>
        public void SelectGroup(DeviceIOCollection inputs)
        {
            // The typed range variable casts each input to ProjectTree and collects all of their
            // switch parameters.
            var params1 =

                from ProjectTree compInput in inputs.Inputs

                from parameter in compInput.SplitToolbox

                select parameter;

            // Materialised once, so that registration receives a fixed set of parameters.
            var params2 = params1.ToArray();


            // The logical-OR parameter combines the collected switches into a single configuration
            // flag.
            LogicalOrDeviceParameter lateralToolbar = GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.ConfigAnyLine);

            lateralToolbar.RegisterSwitchParameters(params2);
        } // end method
        #endregion

        /// <summary>
        /// Builds a concrete instance of <see cref="AudioDeviceIOBuilder"/> appropriate to the driver type.
        /// </summary>
        /// <returns>A concrete instance of <see cref="AudioDeviceIOBuilder"/>.</returns>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            // The builder receives this driver's channel ranges.
            return new IconStream(DanteChannelRanges);
        } // end method

        #endregion 
    } // end class
} // end namespace
