/*
 * Describes a fan as a Dante device IO with a single source-style domain and no signals. Its
 * parameters come from a factory lookup: SpeedRpm is built as an int parameter and Status as a
 * switch parameter. The constructor is private, so instances are created only through the nested
 * Builder, which makes one per slot and number.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteDotNet;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.DanteStageBox;

namespace PRIRORA.TempestDante.IODevice
{
	public class FanDriver : DanteDeviceIO<FanParameterId>
	{
		/// <summary>
		/// One trace source is shared by every fan instance.
		/// </summary>
		private static readonly SeverityTraceSource Metrics = new SeverityTraceSource("FanDriver");

		public override SeverityTraceSource Trace => Metrics;

        /// <summary>
        /// Domains are built for the given slot and number with source IO style and no signals.
        /// </summary>
        private FanDriver(Slot slot, int number) :
            base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.None, 1))
        {
        }

        internal sealed class FanParameterFactoryLookup : ParameterFactoryLookup<FanParameterId>
        {
            public FanParameterFactoryLookup()
            {
            }

            /// <summary>
            /// Maps each fan parameter id to the factory type used to build it.
            /// </summary>
            private static readonly Dictionary<FanParameterId, Type> Factories = new Dictionary<FanParameterId, Type>()
            {
                {FanParameterId.SpeedRpm, typeof(IntParameterFactory)},
                {FanParameterId.Status, typeof(SwitchParameterFactory)}
            };

            protected override Dictionary<FanParameterId, Type> ParameterFactories => Factories;
        }


        public sealed class Builder : SourceDeviceIOBuilder<FanDriver>
		{
			/// <summary>
			/// Reaches the private constructor from inside the class.
			/// </summary>
			protected override FanDriver BuildOne(Slot slot, int number) => new FanDriver(slot, number);
		}
	}
}
