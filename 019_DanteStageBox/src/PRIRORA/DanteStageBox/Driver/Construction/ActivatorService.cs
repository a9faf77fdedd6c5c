/*
 * Maps seven CompensatedDeviceParameterId values to the Type of the factory for each device-level
 * parameter, and hands that table out through the ParameterFactories override. Several ids share a
 * factory type, so the mapping is many-to-one.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal class ActivatorService : ParameterFactoryLookup<CompensatedDeviceParameterId> 
    {
        /// <summary>
        /// Built once by the static initializer. A key repeated here makes Dictionary.Add throw,
        /// which surfaces as a TypeInitializationException the first time the class is used.
        /// </summary>
        private static readonly Dictionary<CompensatedDeviceParameterId, Type> captionList
            = new Dictionary<CompensatedDeviceParameterId, Type>
              {
                  {
                      CompensatedDeviceParameterId.Temperature,
                      typeof(IntParameterFactory)
                  },
                  {
                      CompensatedDeviceParameterId.Clock,
                      typeof(SwitchParameterFactory)
                  },
                  {
                      CompensatedDeviceParameterId.CompensatedGainStatus,
                      typeof(LogicalOrParameterFactory)
                  },
                  {
                      CompensatedDeviceParameterId.CompensatedGainControlProblem,
                      typeof(LogicalOrParameterFactory)
                  },
                  {
                      CompensatedDeviceParameterId.Owner,
                      typeof(OwnerNameDeviceParameter.Factory)
                  },
                  {
                      CompensatedDeviceParameterId.OwnershipState,
                      typeof(LocalOwnershipStateDeviceParameter.Factory)
                  },
                  {
                      CompensatedDeviceParameterId.AllowUnownedOwnershipChanges,
                      typeof(SwitchParameterFactory)
                  }
              };

        protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories
        {
            // Returns the static field itself, so every instance reads the same dictionary.
            get { return captionList; }
        }
    }
}
