/*
 * Models a stage box fan as a device IO and declares which parameters a fan exposes.
 * StageBoxDriver.BuildFans fills the nested Builder with a count and resources. The Builder's
 * CloseDevice override is the only code here that reaches the private constructor. The nested
 * lookup tells the framework which factory builds each fan parameter id.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;


namespace DanteStageBox.Driver
{
    class FanIO : DanteDeviceIO<FanParameterId>
    {
        /// <summary>
        /// Static, so all fan instances share one trace source, which the Trace override returns.
        /// </summary>
        static readonly SeverityTraceSource trace = SeverityTraceSource.Build<FanIO>(true);

        FanIO(Slot slot, int index, ParameterRangeBuilder rangeBuilder)
            : base(new DeviceIODomainsBuilder(slot, index, 1, IoStyle.PerSlot, Signals.Fan,1), rangeBuilder)
        {
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }

        [Export(typeof(ParameterFactoryLookup))]
        [PartCreationPolicy(CreationPolicy.Shared)]
        internal sealed class FanParameterFactoryLookup : ParameterFactoryLookup<FanParameterId>
        {
            /// <summary>
            /// FanSpeed is built as an integer parameter and ClippingOverloadFlag as a switch.
            /// </summary>
            static readonly Dictionary<FanParameterId, System.Type> factories = new Dictionary<FanParameterId, System.Type>
                                                                                 {
                                                                                     {FanParameterId.FanSpeed, typeof(IntParameterFactory)}, 
                                                                                     {FanParameterId.ClippingOverloadFlag, typeof(SwitchParameterFactory)}
                                                                                 };

            protected override Dictionary<FanParameterId, System.Type> ParameterFactories
            {
                get
                {
                    return factories;
                }
            }
        }


        public sealed class Builder : DiskQueue<FanIO>
        {
            /// <summary>
            /// Called with a slot and index; it only wraps them and the range builder in a new
            /// FanIO.
            /// </summary>
            protected override FanIO CloseDevice(Slot slot, int index, ParameterRangeBuilder rangeBuilder)
            {
                return new FanIO(slot, index, rangeBuilder);
            }
        }
    }
}
