using System.Collections.Generic;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Different framework devices require different programming behaviours.
    /// For example, some framework devices require programming data to be sent in
    /// pages whereas other programmers would not need such support.
    /// </summary>
    public class DanteProgrammingSpecification : ProgrammingSpecification
    {
        /// <summary>
        /// Page size in bytes used when program data is sent in pages.
        /// </summary>
        public const uint DefaultBytesPerProgramDataPage = 240;

        /// <summary>
        /// Every new specification starts with the default page size; the base class owns the file
        /// path map.
        /// </summary>
        public DanteProgrammingSpecification(DanteFacade.Browsing.Device target, Dictionary<IndexedMemoryBlockId, string> filePathsByMemoryBlock)
            : base(filePathsByMemoryBlock)
        {
            Target = target;
            BytesPerProgramDataPage = DefaultBytesPerProgramDataPage;
        }

        #region Properties

        public DanteFacade.Browsing.Device Target { get; private set; }

        #endregion

        #region Overrides of DisposableObject

        /// <summary>
        /// Releases all resources owned by this object.
        /// This method may called multiple times.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only the reference is dropped; the device object itself is not disposed
                    // here.
                    Target = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
