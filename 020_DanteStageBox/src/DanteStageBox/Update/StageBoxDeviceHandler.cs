/*
 * Tells the update framework which device contract versions and model ids this handler accepts;
 * the model ids come from ModelIdsProvider, so the node filter checks devices against the same
 * list.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.WelveZo;
using Version = PRIRORA.WelveZo.Version;
using PRIRORA.DanteStageBox.Update;

namespace DanteStageBox.Update
{
    internal sealed class StageBoxDeviceHandler : PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler
    {
        public StageBoxDeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // A new array is built on every read, and Version.None appears beside 1.0, 1.1 and
                // 2.0, so a missing contract version is also listed as supported.
                return new Version[]
                {
                    Version.None,
                    new Version(1, 0),
                    new Version(1, 1),
                    new Version(2, 0),
                };
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds
        {
            get { return ModelIdsProvider.SupportedModelIds; }
        }
    }
}
