/*
 * Tells the update framework which devices this handler serves and how to program them. It reports
 * device contract versions 2.0 and 3.0, takes its model IDs from SupportedModels, and creates an
 * A32ProgrammingSession for each programming request.
 */
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using Version = PRIRORA.WelveZo.Version;
using PRIRORA.SerialUpdate;
using System.Collections.Generic;

namespace A32.Update
{
    internal sealed class A32DeviceHandler : DanteProgrammableDeviceHandler
    {
        public A32DeviceHandler()
        {
        }

        /// <summary>
        /// Values are produced lazily, so each enumeration yields the same two versions in the same
        /// order.
        /// </summary>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                yield return new Version(2, 0);
                yield return new Version(3, 0);
                yield break;
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                // Shares its list with SupportedModelNodeFilterProvider, so node filtering and
                // handler matching use the same IDs.
                return SupportedModels.ModelIds;
            }
        }

        /// <summary>
        /// Each call returns a new session, so no session state carries over between requests.
        /// </summary>
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new A32ProgrammingSession(memoryBlockSpecification);
        }
    }
}
