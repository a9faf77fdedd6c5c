using System;
using System.Collections.Generic;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;
using PRIRORA.PatchR.Update;
using DanteFacade;
using Version = PRIRORA.WelveZo.Version;

namespace PatchR.Update
{
    internal sealed class RegistryContext: DanteProgrammableDeviceHandler
    {
        public RegistryContext()
        {

        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // Contract 3.0 is the only version this handler lists.
                yield return (new Version(3, 0));
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                // This is the same list the node filter uses, so browsing and programming agree on
                // which models are supported.
                return (ModelIdsProvider.SupportedModelIds);
            }
        }

        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Every session built here gets the tenfold timeouts from PageFactory.
            return (new PageFactory(memoryBlockSpecification));
        }
    }

    internal sealed class PageFactory: DanteProgrammingSession
    {
        public PageFactory(MemoryBlockProgrammingSpecification specification)
           : base(specification)
        {
            // This check runs only after the base constructor has already received the
            // specification.
            PriroraAssert.Assert(specification != null);
        }

        /// <summary>
        /// This timeout is ten times the base value, as are the confirm-page and end-programming
        /// timeouts below.
        /// </summary>
        public override TimeSpan StartDownloadCommandTimeout
        {
            get
            {
                return (ExtendTimeout(base.StartDownloadCommandTimeout));
            }
        }

        public override TimeSpan ConfirmPageTimeout
        {
            get
            {
                return (ExtendTimeout(base.ConfirmPageTimeout));
            }
        }

        public override TimeSpan EndProgrammingResponseTimeout
        {
            get
            {
                return (ExtendTimeout(base.EndProgrammingResponseTimeout));
            }
        }

        // Note that we do not override PageSendTimeout because programming devices may not respond
        // until the data has actually been written to flash memory.  The actual time to program
        // a page is probably closer to a second than a centisecond.

        private static TimeSpan ExtendTimeout(TimeSpan timeout)
        {
            // It may be useful to extend the timeut to 10x the recommended parameters.
            long ticks = (timeout.Ticks * 10);

            // The ticks are scaled directly, so a 2 s base timeout becomes 20 s.
            return (new TimeSpan(ticks));
        }
        private const int PageSize = 10;
    }
}
