/*
 * Supplies factory types for compensated device-level parameters from a static table returned by
 * ParameterFactories. The table holds a frame counter, two error summaries built by
 * LogicalOrParameterFactory, ownership entries through the aliased nested factories, and the
 * autopatch loop switch.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;
using PRIRORA.SB_32_24;
using OwnerNameFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.OwnerNameDeviceParameter.Factory;
using OwnershipStateFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter.Factory;

namespace SB_32_24.Driver
{
    internal class VectorSet : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories { get { return currentKeywords; } }
        public VectorSet() { }
        /// <summary>
        /// Filled once at type initialization and shared by every instance. A repeated key would
        /// replace the earlier type rather than fail, because the entries are set through the
        /// indexer.
        /// </summary>
        private static readonly Dictionary<CompensatedDeviceParameterId, Type> currentKeywords = new Dictionary<CompensatedDeviceParameterId, Type>()
        {
            [CompensatedDeviceParameterId.DigitalFrameCounter] = typeof(IntParameterFactory),
            [CompensatedDeviceParameterId.ReferenceErrorSummary] = typeof(LogicalOrParameterFactory),
            [CompensatedDeviceParameterId.BeaconErrorSummary] = typeof(LogicalOrParameterFactory),
            [CompensatedDeviceParameterId.OwnerName] = typeof(OwnerNameFactory),
            [CompensatedDeviceParameterId.OwnershipState] = typeof(OwnershipStateFactory),
            [CompensatedDeviceParameterId.AutopatchLoopState] = typeof(SwitchParameterFactory),
        };
    }
}
