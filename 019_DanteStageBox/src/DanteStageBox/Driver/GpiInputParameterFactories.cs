/*
 * Maps each GPI input parameter id to the factory type that builds its parameter. Only Present is
 * listed, backed by SwitchParameterFactory, so it is handled as an on/off switch.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace DanteStageBox.Driver
{
    /// <summary>
    ///  Concrete factories, used to lookup the concrete parameter classes used by the device.
    /// </summary>
	internal sealed class GpiInputParameterFactories : ParameterFactoryLookup<GpiInputParameterId>
    {
        public GpiInputParameterFactories()
        {
        }

        #region ParameterFactoryLookup<...> Members

        protected override Dictionary<GpiInputParameterId, Type> ParameterFactories
        {
            get { return factories; }
        }

        /// <summary>
        /// Static, so every instance shares one table built once per type. Ids not listed here get
        /// no factory from this lookup.
        /// </summary>
        private static readonly Dictionary<GpiInputParameterId, Type> factories = new Dictionary<GpiInputParameterId, Type>
        {
            { GpiInputParameterId.Present, typeof(SwitchParameterFactory) }
        };

        #endregion ParameterFactoryLookup<...> Members
    }
}
