using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox;

namespace PRIRORA.TempestDante.IODevice
{
	/// <summary>
	/// Temperature sensor monitor channel: one single-style domain with one channel, carrying the
	/// temperature reading that TemperatureSensorMonitor watches.
	/// </summary>
	public class TemperatureSensorDriver : DanteDeviceIO<TemperatureSensorParameterId>
	{
		private static readonly SeverityTraceSource Metrics = new SeverityTraceSource("TemperatureSensorDriver");

		public override SeverityTraceSource Trace => Metrics;

        private TemperatureSensorDriver(Slot slot, int number) :
            base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.None, 1))
        {
        }

        internal sealed class TemperatureSensorParameterFactoryLookup : ParameterFactoryLookup<TemperatureSensorParameterId>
        {
            private static readonly Dictionary<TemperatureSensorParameterId, Type> Factories = new Dictionary<TemperatureSensorParameterId, Type>()
            {
                {TemperatureSensorParameterId.ValueInCelcius, typeof(IntParameterFactory)}
            };

            protected override Dictionary<TemperatureSensorParameterId, Type> ParameterFactories => Factories;
        }

        /// <summary>
        /// Builder is the only way to create a temperature sensor channel, because the constructor is private.
        /// </summary>
        public sealed class Builder : SourceDeviceIOBuilder<TemperatureSensorDriver>
		{
			protected override TemperatureSensorDriver BuildOne(Slot slot, int number) => new TemperatureSensorDriver(slot, number);
		}
	}
}
