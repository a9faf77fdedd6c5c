/*
 * Maps the device-wide parameter ids of the compensated device to factory types. Compared with the
 * DeviceParameterFactoryLookup table, it lacks the bulk ownership macros, the clear-all and
 * recalibrate-all switches, the gain compensation reset and the device reset.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal class CompensatedDeviceParameterFactoryLookup : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        /// <summary>
        /// AnySignalClipped and AnyAttentionEngaged both use LogicalOrParameterFactory, so they
        /// differ only by id. Each id may appear only once, or the type initializer throws.
        /// </summary>
        private static readonly Dictionary<CompensatedDeviceParameterId, Type> factories = new Dictionary<CompensatedDeviceParameterId, Type>()
        {
            {CompensatedDeviceParameterId.OperatingLevel, typeof(IntParameterFactory)},
            {CompensatedDeviceParameterId.AutoPadEnable, typeof(SwitchParameterFactory)},
            {CompensatedDeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory)},
            {CompensatedDeviceParameterId.AnyAttentionEngaged, typeof(LogicalOrParameterFactory)},
            {CompensatedDeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory)},
            {CompensatedDeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {CompensatedDeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory)}
        };

        protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories => factories;
    }
}
