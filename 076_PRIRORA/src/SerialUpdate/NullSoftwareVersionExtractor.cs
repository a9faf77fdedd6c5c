/*
 * A version extractor that ignores the reply and always reports 0. Being abstract, it is usable
 * only through a subclass.
 */
using PRIRORA.SerialUpdate;
using PRIRORA.TempestSerialProtocol;

namespace SerialUpdate
{
    internal abstract class NullSoftwareVersionExtractor : IExtractsSoftwareVersion
    {
        public uint ExtractSoftwareVersion(RxMessage rxMessage)
        {
            return 0;
        }
    }
}
