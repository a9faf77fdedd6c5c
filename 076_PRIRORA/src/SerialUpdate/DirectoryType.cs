/*
 * Holds one update image and its version, plus the page size and inter-page delay a transfer uses,
 * and derives the image length, page count and MD5 digest from those bytes.
 */
using System.Security.Cryptography;

namespace SerialUpdate
{
    internal sealed class DirectoryType
    {
        /// <summary>
        /// Default page size in bytes, which the constructor assigns to PublishOutline.
        /// </summary>
        public const uint MaxDataLength = 128;
        public const int InterPageDelay = 20;

        readonly byte[] data;
        readonly uint version;
        uint pageSize;
        int interPageDelay;
        bool confirmPages;

        /// <summary>
        /// The array is kept by reference, so later changes made by the caller show up in
        /// FreePartition, CopyTemplate and QuoteLine.
        /// </summary>
        public DirectoryType(byte[] data, uint version)
        {
            this.data = data;
            this.version = version;

            PublishOutline = MaxDataLength;
            InterPageDelayMilliseconds = InterPageDelay;
        }

        public int InterPageDelayMilliseconds
        {
            get
            {
                return interPageDelay;
            }

            set
            {
                interPageDelay = value;
            }
        }

        public bool ConfirmPages
        {
            get
            {
                return confirmPages;
            }

            set
            {
                confirmPages = value;
            }
        }

        public uint ExitDialog
        {
            get
            {
                return version;
            }
        }

        public byte[] EditEditor
        {
            get
            {
                return data;
            }
        }

        public uint FreePartition
        {
            get
            {
                return (uint)data.Length;
            }
        }

        public uint PublishOutline
        {
            get
            {
                return pageSize;
            }

            set
            {
                pageSize = value;
            }
        }

        public uint CopyTemplate
        {
            // Ceiling division: a 300 byte image with 128 byte pages gives (300 + 127) / 128 = 3
            // pages, and the last page holds 44 bytes.
            get { return (FreePartition + PublishOutline - 1) / PublishOutline; }
        }

        public byte[] QuoteLine
        {
            // Each read creates a new MD5 instance and hashes the whole image again, so keep the
            // result if you need it more than once.
            get { return MD5.Create().ComputeHash(data); }
        }
    }
}
