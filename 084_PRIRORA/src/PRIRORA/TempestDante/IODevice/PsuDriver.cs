/*
 * Describes a power supply unit as a Dante device IO with a single source-style domain and no
 * signals. Status is its only mapped parameter, built as a switch parameter through the factory
 * lookup. The constructor is private, so instances are created only through the nested Builder,
 * which makes one per slot and number.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteDotNet;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox;

namespace PRIRORA.TempestDante.IODevice
{
	public class PsuDriver : DanteDeviceIO<PsuParameterId>
	{
		/// <summary>
		/// One trace source is shared by every PSU instance.
		/// </summary>
		private static readonly SeverityTraceSource Metrics = new SeverityTraceSource("PsuDriver");

		public override SeverityTraceSource Trace => Metrics;

        private PsuDriver(Slot slot, int number) :
            base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.None, 1))
        {
        }

        internal sealed class PsuParameterFactoryLookup : ParameterFactoryLookup<PsuParameterId>
        {
            public PsuParameterFactoryLookup()
            {
            }

            /// <summary>
            /// Status is the only id with a factory here, mapped to the switch parameter factory.
            /// </summary>
            private static readonly Dictionary<PsuParameterId, Type> Factories = new Dictionary<PsuParameterId, Type>()
            {
                {PsuParameterId.Status, typeof(SwitchParameterFactory) }
            };

            protected override Dictionary<PsuParameterId, Type> ParameterFactories => Factories;
        }

        public sealed class Builder : SourceDeviceIOBuilder<PsuDriver>
		{
			/// <summary>
			/// Reaches the private constructor from inside the class.
			/// </summary>
			protected override PsuDriver BuildOne(Slot slot, int number) => new PsuDriver(slot, number);
		}

	}
}
