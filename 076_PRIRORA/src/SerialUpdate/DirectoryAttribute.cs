/*
 * Abstract base whose software-version extraction ignores the received message and always returns
 * 0.
 */
namespace SerialUpdate
{
    using PRIRORA.SerialUpdate;
    using PRIRORA.TempestSerialProtocol;

    internal abstract class DirectoryAttribute : IExtractsSoftwareVersion
    {
        protected DirectoryAttribute()
        {
        }

        public uint ExtractSoftwareVersion(RxMessage rxMessage)
        {
            return 0;
        }
    }
}
