/*
 * Supplies the factory table for GPI input parameters, which holds a single entry: State, built by
 * SwitchParameterFactory.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal sealed class ConditionDictionary : ParameterFactoryLookup<GpiInputParameterId>
    {
        /// <summary>
        /// No other GpiInputParameterId value has an entry here, so covering a new id means adding
        /// a pair to this initializer.
        /// </summary>
        private static readonly Dictionary<GpiInputParameterId, Type>
            captionList = new Dictionary<GpiInputParameterId, Type>
                          {
                              {
                                  GpiInputParameterId.State,
                                  typeof(SwitchParameterFactory)
                              }
                          };

        protected override Dictionary<GpiInputParameterId, Type> ParameterFactories
        {
            get { return captionList; }
        }
    }
}
