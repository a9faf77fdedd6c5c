/*
 * Maps GPI output parameter ids to the factory types that build their parameters. Tally is a
 * switch, while NetworkName and OwnershipIndex use the nested Factory types of the ownership
 * parameter classes.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace DanteStageBox.Driver
{
    internal sealed class GpiOutputParameterFactories : ParameterFactoryLookup<GpiOutputParameterId>
    {
        public GpiOutputParameterFactories()
        {
        }

        #region ParameterFactoryLookup<...> Members

        protected override Dictionary<GpiOutputParameterId, Type> ParameterFactories
        {
            get { return factories; }
        }

        /// <summary>
        /// Static and shared by all instances. An id added to GpiOutputParameterId gets a factory
        /// from this lookup only once it has an entry here.
        /// </summary>
        private static readonly Dictionary<GpiOutputParameterId, Type> factories = new Dictionary<GpiOutputParameterId, Type>
        {
            { GpiOutputParameterId.Tally, typeof(SwitchParameterFactory) },
            { GpiOutputParameterId.NetworkName, typeof(OwnerNameDeviceParameter.Factory) },
            { GpiOutputParameterId.OwnershipIndex, typeof(LocalOwnershipStateDeviceParameter.Factory) }
        };

        #endregion ParameterFactoryLookup<...> Members
    }
}
