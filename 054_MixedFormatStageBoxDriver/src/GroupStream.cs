/*
 * Maps the GPIO output parameter ids to factory types: the logic state as a switch, plus owner
 * name and IAmOwner for ownership. The static map is built once and returned by the overridden
 * ParameterFactories property.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GroupStream : ParameterFactoryLookup<GpioOutputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// Unlike the GPIO input map, which has only the logic state, outputs also carry ownership
        /// entries. A repeated key would make the initializer throw at type initialization.
        /// </summary>
        private static readonly Dictionary<GpioOutputParameterId, Type> parameterFactories = new Dictionary<GpioOutputParameterId, Type>
                                                             {
                                                                 { GpioOutputParameterId.LogicState, typeof(SwitchParameterFactory) },
                                                                 { GpioOutputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                                                                 { GpioOutputParameterId.IAmOwner, typeof(LocalOwnershipStateDeviceParameter.Factory) }
                                                             };

        #endregion

        #region Instance Properties

        protected override Dictionary<GpioOutputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
