using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.GPIO32.Update;
using PRIRORA.SerialUpdate;

namespace GPIO32.Update
{
  /// <summary>
  /// Implements a handler for the GPIO32 update.
  /// </summary>
  /// <seealso cref="DanteProgrammableDeviceHandler" />
  [SuppressMessage ("Style", "CC0044:No unused privates", Justification = "Provided via reflection loading.")]
  internal sealed class Gpio32DeviceHandler : DanteProgrammableDeviceHandler
  {
    /// <summary>
    /// Supported device contract versions.
    /// </summary>
    public override IEnumerable<Version> SupportedDeviceContractVersions
    {
      // An iterator, so each enumeration yields fresh Version instances in the same order, 2.0
      // then 3.0.
      get
      {
        // Only these two contract versions are offered; a device reporting any other version is
        // outside this list.
        yield return new Version (2, 0);
        yield return new Version (3, 0);
      }
    }

    /// <summary>
    /// Supported model IDs.
    /// </summary>
    protected override IEnumerable<Id64> SupportedModelIds => ModelIdsProvider.SupportedModelIds;

    /// <summary>
    /// Builds the programming session.
    /// </summary>
    /// <param name="memoryBlockSpecification">The memory block specification.</param>
    /// <returns>ProgrammingSession.</returns>
    public override ProgrammingSession BuildProgrammingSession (MemoryBlockProgrammingSpecification memoryBlockSpecification) =>
      new Gpio32ProgrammingSession (memoryBlockSpecification);
  }
}
