/*
 * Maps seventeen DeviceParameterId values to factory types for device-wide parameters. These cover
 * temperature and clock, gain and clip-gain status and problems, ownership actions, digital input
 * faults, a license-mixing switch and device reset. The static table is shared by all instances
 * and returned whole through ParameterFactories. The status ids use LogicalOrParameterFactory,
 * while the matching problem ids and DigitalInputFaultStatus use MultiSwitchStateParameterFactory.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.DanteStageBox.Driver.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>
    /// Unlike the sealed GPI and channel lookups, this class is not sealed. A subclass still sees
    /// the same static table unless it overrides ParameterFactories.
    /// </summary>
    internal class ConditionInvoker : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Three id pairs share a factory type, so within each pair only the key tells the two
        /// apart. OwnUnownedOwnable and OwnAllUnownedOwnable both use
        /// OwnAllUnownedDomainsDeviceParameter.Factory. TakeAllOrRejectLocal and
        /// TakeAllOrRejectRemote both use OwnOrTakeAllDomainsDeviceParameter.Factory.
        /// ReleaseOwnedAndOwnOwnable and ReleaseOwnedAndOwnOwnable2 both use
        /// ReleaseAllOwnedDomainsDeviceParameter.Factory. Keys must stay distinct, or
        /// Dictionary.Add throws while the type initializes.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> captionList
            = new Dictionary<DeviceParameterId, Type>
              {
                  {
                      DeviceParameterId.Temperature,
                      typeof(IntParameterFactory)
                  },
                  {
                      DeviceParameterId.Clock,
                      typeof(SwitchParameterFactory)
                  },
                  {
                      DeviceParameterId.GainStatus,
                      typeof(LogicalOrParameterFactory)
                  },
                  {
                      DeviceParameterId.GainControlProblem,
                      typeof(MultiSwitchStateParameterFactory)
                  },
                  {
                      DeviceParameterId.ClipGainControlProblem,
                      typeof(MultiSwitchStateParameterFactory)
                  },
                  {
                      DeviceParameterId.ClipGainStatus,
                      typeof(LogicalOrParameterFactory)
                  },
                  {
                      DeviceParameterId.Owner,
                      typeof(OwnerNameDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.OwnershipState,
                      typeof(LocalOwnershipStateDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.OwnUnownedOwnable,
                      typeof(OwnAllUnownedDomainsDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.TakeAllOrRejectLocal,
                      typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.ReleaseOwnedAndOwnOwnable,
                      typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.DigitalInputFaultStatus,
                      typeof(MultiSwitchStateParameterFactory)
                  },
                  {
                      DeviceParameterId.OwnAllUnownedOwnable,
                      typeof(OwnAllUnownedDomainsDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.TakeAllOrRejectRemote,
                      typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.ReleaseOwnedAndOwnOwnable2,
                      typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)
                  },
                  {
                      DeviceParameterId.AllowForeignLicenseMixing,
                      typeof(SwitchParameterFactory)
                  },
                  {
                      DeviceParameterId.ResetDevice,
                      typeof(ResetDeviceMacroDeviceParameter.Factory)
                  }
              };

        protected override Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            // The same dictionary instance is returned on every call.
            get { return captionList; }
        }
    }
}
