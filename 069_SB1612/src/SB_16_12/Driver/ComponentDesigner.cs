/*
 * Maps ChannelSwitchInputParameterId to factory types. State is the only entry and is built by
 * SwitchParameterFactory, so this lookup yields a single switch parameter for a channel switch
 * input.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal sealed class ComponentDesigner : ParameterFactoryLookup<ChannelSwitchInputParameterId>
    {
        public ComponentDesigner()
        {
        }

        protected override Dictionary<ChannelSwitchInputParameterId, Type> ParameterFactories => parameterFactories;

        private static readonly Dictionary<ChannelSwitchInputParameterId, Type> parameterFactories =
            new Dictionary<ChannelSwitchInputParameterId, Type>
            {
                { ChannelSwitchInputParameterId.State, typeof(SwitchParameterFactory) },
            };
    }
}
