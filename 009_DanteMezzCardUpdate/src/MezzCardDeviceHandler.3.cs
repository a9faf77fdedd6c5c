/*
 * Declares which device contract versions and model ids the mezzanine card update supports, and
 * creates a MezzCardProgrammingSession for each memory block specification it is handed.
 */
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;
using System.Collections.Generic;
using Version = PRIRORA.WelveZo.Version;

namespace DanteMezzCard.Update
{
    
    internal sealed class MezzCardDeviceHandler : DanteProgrammableDeviceHandler
    {
        public MezzCardDeviceHandler()
        {
        }

        /// <summary>
        /// An iterator: each enumeration yields three entries in this order, Version.None, then
        /// 1.0, then 2.0, creating new Version objects each time.
        /// </summary>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                yield return Version.None;
                yield return new Version(1, 0);
                yield return new Version(2, 0);
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds
        {
            get	{ return MezzCardModels.Ids; }
        }

        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new MezzCardProgrammingSession(memoryBlockSpecification);
        }
    }
}
