/*
 * Maps the three GpiOutputParameterId values to factory types: the output State switch plus the
 * Owner name and the local OwnershipState parameters.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.DanteStageBox.Driver.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal sealed class PathType : ParameterFactoryLookup<GpiOutputParameterId>
    {
        /// <summary>
        /// Unlike the GPI input table, which holds only State, outputs also carry ownership
        /// entries. Each key must stay unique, or the static initializer throws the first time the
        /// class is used.
        /// </summary>
        private static readonly Dictionary<GpiOutputParameterId, Type>
            captionList = new Dictionary<GpiOutputParameterId, Type>
                          {
                              {
                                  GpiOutputParameterId.State,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  GpiOutputParameterId.Owner,
                                  typeof(OwnerNameDeviceParameter.Factory)
                              },
                              {
                                  GpiOutputParameterId.OwnershipState,
                                  typeof(LocalOwnershipStateDeviceParameter.Factory)
                              }
                          };

        protected override Dictionary<GpiOutputParameterId, Type> ParameterFactories
        {
            // Returns the shared static dictionary.
            get { return captionList; }
        }
    }
}
