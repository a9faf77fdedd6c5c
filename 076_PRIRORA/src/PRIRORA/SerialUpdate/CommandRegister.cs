// ReSharper disable InconsistentNaming

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// The commands sent to the device by <see cref="Commands"/>, named so that a failed command can
    /// be reported by name; the values are the protocol codes of <see cref="MessageCodes"/>.
    /// </summary>
    public enum CommandRegister : byte
    {
        USB_IS_DEVICE_ID = MessageCodes.USB_GET_DEVICE_ID,
        USB_IS_DATA_CRC = MessageCodes.USB_GET_DEVICE_INFORMATION,
        USB_GET_SWVER = MessageCodes.USB_GET_SOFTWARE_VERSION,
        USB_INIT = MessageCodes.USB_INIT_DEVICE,
        USB_START_DOWNLOAD_CMD = MessageCodes.USB_START_DOWNLOAD_CMD,
        /// <summary>
        /// One page of program data; the device confirms each page with this same code.
        /// </summary>
        USB_SEND_FLASH_DATA = MessageCodes.USB_SEND_BLOCK_CMD,
        USB_SAVE_DOWNLOAD_CMD = MessageCodes.USB_SAVE_DOWNLOAD_CMD,
        USB_RELOAD_FPGA = MessageCodes.USB_RELOAD_FPGA,
        USB_SEND_BLOCK_START_ADDR = MessageCodes.USB_SEND_BLOCK_START_ADDR,
        USB_SEND_BLOCK_TYPE_BYTE = MessageCodes.USB_SEND_BLOCK_TYPE_BYTE,
        USB_SEND_BLOCK_LENGTH = MessageCodes.USB_SEND_BLOCK_LENGTH
    }
}
