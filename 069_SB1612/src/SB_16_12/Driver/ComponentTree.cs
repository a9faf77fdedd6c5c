/*
 * Maps DanteModuleParameterId to factory types, with NetSelect as the only entry, built by
 * SwitchParameterFactory. GroupSettings holds the same entry for DanteModuleWithSrcParameterId and
 * adds GtrSrcSelect.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal class ComponentTree : ParameterFactoryLookup<DanteModuleParameterId>
    {
        public ComponentTree()
        {
        }

        protected override Dictionary<DanteModuleParameterId, Type> ParameterFactories => parameterFactories;

        private static readonly Dictionary<DanteModuleParameterId, Type> parameterFactories =
            new Dictionary<DanteModuleParameterId, Type>
            {
                { DanteModuleParameterId.NetSelect, typeof(SwitchParameterFactory) },
            };
    }
}
