/*
 * Wraps a firmware image and its identifier with the settings used to send it in pages. The page
 * size defaults to 128 and the inter-page delay to 20.
 */
namespace SerialUpdate
{
    using System.Security.Cryptography;

    internal sealed class ServerDictionary
    {
        public const uint rootVersion = 128;
        public const int rootKeywords = 20;
        private readonly byte[] data;
        private readonly uint identifier;
        private uint pageSize;
        private int interPageDelay;
        private bool confirmPages;

        public ServerDictionary(byte[] data, uint identifier)
        {
            this.data = data;
            this.identifier = identifier;
            SaveProcess = rootVersion;
            InterPageDelayMilliseconds = rootKeywords;
        }

        public int InterPageDelayMilliseconds
        {
            get { return interPageDelay; }
            set { interPageDelay = value; }
        }

        public bool ConfirmPages
        {
            get { return confirmPages; }
            set { confirmPages = value; }
        }

        public uint UpdateOutline
        {
            get { return identifier; }
        }

        public byte[] ProcessTemplate
        {
            get { return data; }
        }

        public uint ReduceDomain
        {
            get { return (uint)data.Length; }
        }

        public uint SaveProcess
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public uint ExitEmulator
        {
            // Ceiling division gives the page count: 300 bytes at page size 128 gives (300 + 127)
            // / 128 = 3. A page size of zero throws DivideByZeroException.
            get { return (ReduceDomain + SaveProcess - 1) / SaveProcess; }
        }

        public byte[] EnableNode
        {
            // Computes a fresh 16-byte MD5 digest of the whole image on every read.
            get { return MD5.Create().ComputeHash(data); }
        }
    }
}
