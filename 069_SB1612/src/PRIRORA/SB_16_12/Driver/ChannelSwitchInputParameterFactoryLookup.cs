/*
 * Gives channel switch inputs a one-entry parameter table. It exposes only the local ownership
 * flag, which is built by SwitchParameterFactory.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.SB_16_12.Driver
{
    internal sealed class ChannelSwitchInputParameterFactoryLookup : ParameterFactoryLookup<ChannelSwitchInputParameterId>
    {
        /// <summary>
        /// LocalOwnership is the only key, so it is the only id with a factory type here.
        /// </summary>
        private static readonly Dictionary<ChannelSwitchInputParameterId, Type> map = new Dictionary<ChannelSwitchInputParameterId, Type>
        {
            { ChannelSwitchInputParameterId.LocalOwnership, typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<ChannelSwitchInputParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
