/*
 * Holds the parameter tables for the two kinds of Dante module that DanteModuleIOBuilder creates.
 * Both tables use SwitchParameterFactory for the availability flag, and each table is a shared
 * static dictionary.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.SB_16_12.Driver
{
    internal class DanteModuleParameterFactoryLookup : ParameterFactoryLookup<DanteModuleParameterId>
    {
        private static readonly Dictionary<DanteModuleParameterId, Type> map = new Dictionary<DanteModuleParameterId, Type>
        {
            { DanteModuleParameterId.AvailabilityAttribute, typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<DanteModuleParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }

    /// <summary>
    /// Used for the module numbered 2, which DanteModuleIOBuilder creates as DanteModuleWithSrc.
    /// Its table adds Src as a second switch, so it has two entries against one in the plain table.
    /// </summary>
    internal class DanteModuleWithSrcParameterFactoryLookup : ParameterFactoryLookup<DanteModuleWithSrcParameterId>
    {
        private static readonly Dictionary<DanteModuleWithSrcParameterId, Type> map = new Dictionary<DanteModuleWithSrcParameterId, Type>
        {
            { DanteModuleWithSrcParameterId.AvailabilityAttribute, typeof(SwitchParameterFactory) },
            { DanteModuleWithSrcParameterId.Src,                   typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<DanteModuleWithSrcParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
