/*
 * Maps the parameters of a GPIO output that has no ownership control to their factory types for
 * the ParameterFactoryLookup base.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class PartitionEventArgs : ParameterFactoryLookup<GpioOutputWithoutOwnershipParameterId>
                
    {
        /// <summary>
        /// Only the strobe switch is mapped, as a plain switch. Unlike the analogue tables, there
        /// are no owner-name or ownership-flag entries here.
        /// </summary>
        private static readonly Dictionary<GpioOutputWithoutOwnershipParameterId, Type> parameterFactories =
            new Dictionary<GpioOutputWithoutOwnershipParameterId, Type>
            {
                { GpioOutputWithoutOwnershipParameterId.StrobeSwitch,                    typeof(SwitchParameterFactory) }
            };
        
        /// <summary>
        /// Returns the shared static table.
        /// </summary>
        protected override Dictionary<GpioOutputWithoutOwnershipParameterId, Type> ParameterFactories => parameterFactories;
    }
}
