/*
 * Maps DanteModuleWithSrcParameterId to factory types: NetSelect and GtrSrcSelect, both switches
 * built by SwitchParameterFactory. This is one entry more than ComponentTree's
 * DanteModuleParameterId map, and the static map is shared by every instance.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal class GroupSettings : ParameterFactoryLookup<DanteModuleWithSrcParameterId>
    {
        public GroupSettings()
        {
        }

        protected override Dictionary<DanteModuleWithSrcParameterId, Type> ParameterFactories => parameterFactories;

        private static readonly Dictionary<DanteModuleWithSrcParameterId, Type> parameterFactories =
            new Dictionary<DanteModuleWithSrcParameterId, Type>
            {
                { DanteModuleWithSrcParameterId.NetSelect, typeof(SwitchParameterFactory) },
                { DanteModuleWithSrcParameterId.GtrSrcSelect, typeof(SwitchParameterFactory) },
            };
    }
}
