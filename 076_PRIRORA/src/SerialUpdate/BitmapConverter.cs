using PRIRORA.SerialUpdate;
using PRIRORA.TempestSerialProtocol;

namespace SerialUpdate
{
    internal abstract class BitmapConverter : IExtractsSoftwareVersion
    {
        #region IExtractsSoftwareVersion implementation

        // There is no magic available for OTN updates, so we default it to a zero for now.
        // This may change with updates to the communications protocol. Of particular note
        // would be the ability to request the partition to be erased along with the magic
        // number being stored in the partition header.
        public uint ExtractSoftwareVersion(RxMessage rxMessage)
        {
            return 0;
        }
        #endregion IExtractsSoftwareVersion implementation
    }
}
