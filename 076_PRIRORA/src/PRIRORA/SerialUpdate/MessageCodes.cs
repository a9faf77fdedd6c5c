// ReSharper disable InconsistentNaming

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Single-byte command and response codes. ProgrammingSession compares a received message's
    /// Code with USB_SEND_BLOCK_CMD to confirm a page, and with USB_PROGRAM_DONE, USB_PROGRAM_ERROR
    /// and USB_PRINT_ERROR_CODE to decide how programming ended.
    /// </summary>
    public class MessageCodes
    {
        public const byte USB_GET_DEVICE_ID = 1;
        public const byte USB_GET_DEVICE_INFORMATION = 2;
        public const byte USB_GET_SOFTWARE_VERSION = 3;
        public const byte USB_PRINT_ERROR_CODE = 4;
        public const byte USB_INIT_DEVICE = 5;
        public const byte USB_START_DOWNLOAD_CMD = 10;
        public const byte USB_SEND_BLOCK_CMD = 11;
        public const byte USB_SAVE_DOWNLOAD_CMD = 12;
        public const byte USB_PROGRAM_ERROR = 13;
        public const byte USB_PROGRAM_DONE = 14;
        public const byte USB_RELOAD_FPGA = 15;
        public const byte USB_SEND_BLOCK_START_ADDR = 16;
        public const byte USB_SEND_BLOCK_TYPE_BYTE = 17;
        public const byte USB_SEND_BLOCK_LENGTH = 18;
    }
}
