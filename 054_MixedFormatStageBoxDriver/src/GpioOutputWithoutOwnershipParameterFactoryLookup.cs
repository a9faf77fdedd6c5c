/*
 * Supplies the factory table for a GPIO output with no ownership support. Its only parameter,
 * Value, is built by SwitchParameterFactory, and there are no owner name or local ownership state
 * entries. The overridden ParameterFactories property hands the static dictionary to the generic
 * ParameterFactoryLookup base.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioOutputWithoutOwnershipParameterFactoryLookup : ParameterFactoryLookup<GpioOutputWithoutOwnershipParameterId>
    {
        private static readonly Dictionary<GpioOutputWithoutOwnershipParameterId, System.Type> s_parameterFactories =
            new Dictionary<GpioOutputWithoutOwnershipParameterId, System.Type>
                {
                    {GpioOutputWithoutOwnershipParameterId.Value, typeof (SwitchParameterFactory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<GpioOutputWithoutOwnershipParameterId, System.Type> ParameterFactories
        {
            get { return s_parameterFactories; }
        }
    }
}
