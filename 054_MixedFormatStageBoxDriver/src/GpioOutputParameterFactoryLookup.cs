/*
 * Supplies the factory table for a GPIO output. Value is built by SwitchParameterFactory, while
 * the owner name and local ownership state read-outs are built by their own nested factories. The
 * overridden ParameterFactories property hands this static, shared dictionary to the generic
 * ParameterFactoryLookup base.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioOutputParameterFactoryLookup : ParameterFactoryLookup<GpioOutputParameterId>
    {
        /// <summary>
        /// The two ownership entries are the only difference from the without-ownership GPIO output
        /// table, which lists Value alone.
        /// </summary>
        private static readonly Dictionary<GpioOutputParameterId, System.Type> s_parameterFactories =
            new Dictionary<GpioOutputParameterId, System.Type>
                {
                    {GpioOutputParameterId.Value, typeof (SwitchParameterFactory)},
                    {GpioOutputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                    {
                        GpioOutputParameterId.LocalOwnershipState,
                        typeof (LocalOwnershipStateDeviceParameter.Factory)
                    }
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<GpioOutputParameterId, System.Type> ParameterFactories
        {
            get { return s_parameterFactories; }
        }
    }
}
