/*
 * Declares which devices this programmable-device handler accepts: contract versions None, 1.0,
 * 1.1 and 2.0, and the model IDs from ModelIdsProvider, the same list StreamResolver filters on.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.SerialUpdate;

namespace DanteStageBox.Update
{
  internal sealed class FileProvider : DanteProgrammableDeviceHandler
  {
    public FileProvider()
    {
    }

    public override IEnumerable<Version> SupportedDeviceContractVersions
    {
      get
      {
        // Version.None is listed alongside the numbered versions as a supported contract version.
        yield return Version.None;
        yield return new Version(1, 0);
        yield return new Version(1, 1);
        yield return new Version(2, 0);
      }
    }

    protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
    {
      get
      {
        return ModelIdsProvider.SupportedModelIds;
      }
    }
  }
}
