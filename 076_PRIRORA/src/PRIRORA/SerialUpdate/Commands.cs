/*
 * Extension methods on Connection that carry out one device command each. A method allocates a
 * pooled TxMessage, sends it, reads the reply, and hands every pooled message back with Return in
 * a finally block. Public callers therefore get plain values, a bool, or an error string rather
 * than a message. The SendAndConfirm methods succeed only if the device replies with the same
 * command code and, where a value was sent, echoes that value. The overloads that take retryLimit
 * repeat the single-attempt versions. Failures are reported as false plus formatted text, not as
 * exceptions.
 */
using System;
using System.Collections.Generic;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    public static class Commands
    {
        /// <summary>
        /// Used as the Receive timeout by the single-attempt SendAndConfirm methods when the caller
        /// passes none.
        /// </summary>
        public const int DefaultTimeoutSeconds = 2;

        public static bool GetIsDeviceId(this PRIRORA.TempestSerialProtocol.Connection connection, out ushort result)
        {
            var rxMessage = connection.SendCommandAndWaitForReply(CommandRegister.USB_IS_DEVICE_ID);
            // Null here means either the send failed or no reply with the matching code arrived
            // within the three-second polling window.
            if (rxMessage == null)
            {
                result = 0;
                return false;
            }

            try
            {
                result = rxMessage.GetUShort();
                return true;
            }
            finally
            {
                // The finally block returns the message to the pool even if reading the payload
                // throws.
                RxMessage.Return(rxMessage);
            }
        }

        public static bool GetDeviceInformation(this PRIRORA.TempestSerialProtocol.Connection connection, out int result)
        {
            // The reply payload is read as an unsigned 16-bit value and widened into the int
            // result.
            var rxMessage = connection.SendCommandAndWaitForReply(CommandRegister.USB_IS_DATA_CRC);
            if (rxMessage == null)
            {
                result = 0;
                return false;
            }

            try
            {
                result = rxMessage.GetUShort();
                return true;
            }
            finally
            {
                RxMessage.Return(rxMessage);
            }
        }

        public static bool GetSoftwareVersion(this PRIRORA.TempestSerialProtocol.Connection connection, IExtractsSoftwareVersion versionExtractor, out uint result)
        {
            var rxMessage = connection.SendCommandAndWaitForReply(CommandRegister.USB_GET_SWVER);
            if (rxMessage == null)
            {
                result = 0;
                return false;
            }

            try
            {
                // Decoding is left to the supplied extractor. The message goes back to the pool
                // right afterwards, so the extractor must not keep a reference to it.
                result = versionExtractor.ExtractSoftwareVersion(rxMessage);
                return true;
            }
            finally
            {
                RxMessage.Return(rxMessage);
            }
        }

        public static bool InitDevice(this Connection connection)
        {
            // Only the arrival of a reply with the matching code is checked; its payload is
            // ignored.
            var rxMessage = connection.SendCommandAndWaitForReply(CommandRegister.USB_INIT);
            if (rxMessage == null)
            {
                return false;
            }

            RxMessage.Return(rxMessage);
            return true;
        }

        /// <summary>
        /// The setup commands a Dante programming session sends, each tried up to 1 + retryLimit
        /// times before the last attempt's error is reported.
        /// </summary>
        public static bool SendAndConfirmSendBlockStartAddress(this Connection connection, uint progAddr, ref string errorString, uint retryLimit)
        {
            for (uint attempt = 0; ; attempt++)
            {
                // Passing out with no timeout argument selects the single-attempt overload with
                // DefaultTimeoutSeconds, so this is not a recursive call. Each failure overwrites
                // errorString.
                if (connection.SendAndConfirmSendBlockStartAddress(progAddr, out errorString)) return true;
                if (attempt >= retryLimit) return false;
            }
        }

        public static bool SendAndConfirmSendBlockTypeByte(this Connection connection, byte progFileType, ref string errorString, uint retryLimit)
        {
            for (uint attempt = 0; ; attempt++)
            {
                if (connection.SendAndConfirmSendBlockTypeByte(progFileType, out errorString)) return true;
                if (attempt >= retryLimit) return false;
            }
        }

        public static bool SendAndConfirmProgramFileLength(this Connection connection, uint blockLength, ref string errorString, uint retryLimit)
        {
            for (uint attempt = 0; ; attempt++)
            {
                if (connection.SendAndConfirmProgramFileLength(blockLength, out errorString)) return true;
                if (attempt >= retryLimit) return false;
            }
        }

        /// <summary>
        /// One attempt sends the address as a uint and reads a single reply. It succeeds only if
        /// that reply carries this command code and the same address.
        /// </summary>
        public static bool SendAndConfirmSendBlockStartAddress(this Connection connection, uint progAddr,
                                                               out string errorString,
                                                               int timeoutSeconds = DefaultTimeoutSeconds)
        {
            // On an echo mismatch the method returns false and errorString stays empty.
            errorString = string.Empty;
            var txMessage = TxMessage.Allocate((byte) CommandRegister.USB_SEND_BLOCK_START_ADDR);
            try
            {
                txMessage.AddUInt(progAddr);
                txMessage.End();
                if (!connection.Send(txMessage))
                {
                    errorString = ConnectionFailedToSendMsgs(CommandRegister.USB_SEND_BLOCK_START_ADDR.ToString(),
                                                             connection);
                    return false;
                }
            }
            finally
            {
                // The message is returned before the reply is awaited, and also on the path where
                // Send fails.
                TxMessage.Return(txMessage);
            }

            // Only one reply is read. Unlike SendCommandAndWaitForReply, a reply with a different
            // code is not skipped but reported as a failed acknowledge.
            var rxMessage = connection.Receive(timeoutSeconds);
            if (rxMessage == null)
            {
                errorString =
                    TimedOutWaitingForReply(CommandRegister.USB_SEND_BLOCK_START_ADDR.ToString(), timeoutSeconds);
                return false;
            }

            try
            {
                if (rxMessage.Code == (byte) CommandRegister.USB_SEND_BLOCK_START_ADDR)
                {
                    var echoedProgAddr = rxMessage.GetUInt();
                    return progAddr == echoedProgAddr;
                }
                errorString = Ack(CommandRegister.USB_SEND_BLOCK_START_ADDR.ToString(), rxMessage);
                return false;
            }
            finally
            {
                RxMessage.Return(rxMessage);
            }
        }

        /// <summary>
        /// Same exchange as the address variant, but the payload and the echo are a single byte.
        /// </summary>
        public static bool SendAndConfirmSendBlockTypeByte(this Connection connection, byte progFileType, out string errorString,
                                                            int timeoutSeconds = DefaultTimeoutSeconds)
        {
            errorString = string.Empty;
            var txMessage = TxMessage.Allocate((byte) CommandRegister.USB_SEND_BLOCK_TYPE_BYTE);
            try
            {
                txMessage.AddByte(progFileType);
                txMessage.End();
                if (!connection.Send(txMessage))
                {
                    errorString =
                        ConnectionFailedToSendMsgs(CommandRegister.USB_SEND_BLOCK_TYPE_BYTE.ToString(), connection);
                    return false;
                }
            }
            finally
            {
                TxMessage.Return(txMessage);
            }

            var rxMessage = connection.Receive(timeoutSeconds);
            if (rxMessage == null)
            {
                errorString =
                    TimedOutWaitingForReply(CommandRegister.USB_SEND_BLOCK_TYPE_BYTE.ToString(), timeoutSeconds);
                return false;
            }

            try
            {
                if (rxMessage.Code == (byte) CommandRegister.USB_SEND_BLOCK_TYPE_BYTE)
                {
                    var echoedProgFileType = rxMessage.GetByte();
                    // A mismatched echo returns false with an empty errorString.
                    return progFileType == echoedProgFileType;
                }
                errorString = Ack(CommandRegister.USB_SEND_BLOCK_TYPE_BYTE.ToString(), rxMessage);
                return false;
            }
            finally
            {
                RxMessage.Return(rxMessage);
            }
        }

        /// <summary>
        /// Same exchange as the address variant, with the block length sent and echoed as a uint.
        /// </summary>
        public static bool SendAndConfirmProgramFileLength(this Connection connection, uint blockLength,
                                                           out string errorString,
                                                           int timeoutSeconds = DefaultTimeoutSeconds)
        {
            errorString = string.Empty;
            var txMessage = TxMessage.Allocate((byte) CommandRegister.USB_SEND_BLOCK_LENGTH);
            try
            {
                txMessage.AddUInt(blockLength);
                txMessage.End();
                if (!connection.Send(txMessage))
                {
                    errorString =
                        ConnectionFailedToSendMsgs(CommandRegister.USB_SEND_BLOCK_LENGTH.ToString(), connection);
                    return false;
                }
            }
            finally
            {
                TxMessage.Return(txMessage);
            }

            var rxMessage = connection.Receive(timeoutSeconds);
            if (rxMessage == null)
            {
                errorString =
                    TimedOutWaitingForReply(CommandRegister.USB_SEND_BLOCK_LENGTH.ToString(), timeoutSeconds);
                return false;
            }

            try
            {
                if (rxMessage.Code == (byte) CommandRegister.USB_SEND_BLOCK_LENGTH)
                {
                    var echoedBlockLength = rxMessage.GetUInt();
                    return blockLength == echoedBlockLength;
                }
                errorString = Ack(CommandRegister.USB_SEND_BLOCK_LENGTH.ToString(), rxMessage);
                return false;
            }
            finally
            {
                RxMessage.Return(rxMessage);
            }
        }

        /// <summary>
        /// The message has no payload, and any reply with the matching code counts as success
        /// without comparing an echo.
        /// </summary>
        public static bool SendAndConfirmStartDownloadCommand(this Connection connection, out string errorString,
                                                              int timeoutSeconds = DefaultTimeoutSeconds)
        {
            errorString = string.Empty;
            var txMessage = TxMessage.Allocate((byte) CommandRegister.USB_START_DOWNLOAD_CMD);
            try
            {
                txMessage.End();
                if (!connection.Send(txMessage))
                {
                    errorString =
                        ConnectionFailedToSendMsgs(CommandRegister.USB_START_DOWNLOAD_CMD.ToString(), connection);
                    return false;
                }
            }
            finally
            {
                TxMessage.Return(txMessage);
            }

            var rxMessage = connection.Receive(timeoutSeconds);
            if (rxMessage == null)
            {
                errorString =
                    TimedOutWaitingForReply(CommandRegister.USB_START_DOWNLOAD_CMD.ToString(), timeoutSeconds);
                return false;
            }

            try
            {
                if (rxMessage.Code == (byte) CommandRegister.USB_START_DOWNLOAD_CMD)
                {
                    return true;
                }
                errorString = Ack(CommandRegister.USB_START_DOWNLOAD_CMD.ToString(), rxMessage);
                return false;
            }
            finally
            {
                RxMessage.Return(rxMessage);
            }
        }

        /// <summary>
        /// The payload is byteCount as an int, followed by every hash byte in order. No reply is
        /// read, so true only means the send succeeded.
        /// </summary>
        public static bool SendSaveDownload(this Connection connection, int byteCount, byte[] md5Hash, out string errorString)
        {
            errorString = string.Empty;
            var txMessage = TxMessage.Allocate((byte) CommandRegister.USB_SAVE_DOWNLOAD_CMD);
            try
            {
                txMessage.AddInt(byteCount);
                foreach (var checkSumByte in md5Hash)
                {
                    txMessage.AddByte(checkSumByte);
                }
                txMessage.End();
                if (!connection.Send(txMessage))
                {
                    errorString =
                        ConnectionFailedToSendMsgs(CommandRegister.USB_SAVE_DOWNLOAD_CMD.ToString(), connection);
                    return false;
                }
            }
            finally
            {
                TxMessage.Return(txMessage);
            }
            return true;
        }

        public static bool SendReloadFpga(this Connection connection, out string errorString)
        {
            errorString = string.Empty;
            // SendCommand yields 0 on success and -1 on failure; no reply is read for this
            // command.
            var result = connection.SendCommand(CommandRegister.USB_RELOAD_FPGA);
            if (result == 0)
            {
                return true;
            }

            errorString = ConnectionFailedToSendMsgs(CommandRegister.USB_RELOAD_FPGA.ToString(), connection);
            return false;
        }

        /// <summary>
        /// A diagnostic exchange that returns a log rather than a verdict. Its first entry is the
        /// sent bytes, followed by one entry for every reply received before the deadline, or a
        /// send-failure note.
        /// </summary>
        public static List<string> SendAndConfirmRawData(this Connection connection, byte[] data, int responseTimeoutSeconds = 3)
        {
            // Pending input is discarded first, so the log holds only replies that arrive after
            // this send.
            connection.Flush();
            var strings = new List<string>();
            strings.Add("TX: gets: " + BitConverter.ToString(data));
            var txMessage = TxMessage.AllocateRaw(data);
            try
            {
                txMessage.End();
                if (!connection.Send(txMessage))
                {
                    strings.Add("Unable to send txMessage.");
                    return strings;
                }
            }
            finally
            {
                TxMessage.Return(txMessage);
            }

            var startTime = Environment.TickCount;
            var timeoutMilliseconds = responseTimeoutSeconds * 1000;
            do
            {
                // Polling does not stop at the first reply; it keeps collecting until the window
                // closes. The deadline is checked only between Receive calls, so a call that
                // starts just before the deadline runs to its own two-second limit.
                var rxMessage = connection.Receive(2);
                if (rxMessage != null)
                {
                    try
                    {
                        strings.Add(string.Format("Rx: Header [{0}], Payload [{1}]", BitConverter.ToString(rxMessage.HeaderBuffer), BitConverter.ToString(rxMessage.PayloadBuffer)));
                    }
                    finally
                    {
                        RxMessage.Return(rxMessage);
                    }
                }

            } while (((Environment.TickCount - startTime) < timeoutMilliseconds));

            return strings;
        }

        /// <summary>
        /// Wraps a bare command with no payload into a send and maps the result to an int status.
        /// </summary>
        private static int SendCommand(this Connection connection, CommandRegister command)
        {
            var txMessage = TxMessage.Allocate((byte) command);
            try
            {
                txMessage.End();
                return connection.Send(txMessage) ? 0 : -1;
            }
            finally
            {
                TxMessage.Return(txMessage);
            }
        }

        /// <summary>
        /// Sends the command, then polls Receive in one-second calls until a reply with the same
        /// code arrives or timeoutSeconds has passed. For example, 3 gives a 3000 ms deadline.
        /// Replies with other codes are passed over and polling continues.
        /// </summary>
        private static RxMessage SendCommandAndWaitForReply(this Connection connection, CommandRegister command,
                                                            int timeoutSeconds = 3)
        {
            if (connection.SendCommand(command) != 0)
            {
                return null;
            }

            var startTime = Environment.TickCount;
            var timeoutMilliseconds = timeoutSeconds*1000;
            do
            {
                var rxMessage = connection.Receive(1);
                if (rxMessage != null && rxMessage.Code == (byte)command)
                {
                    return rxMessage;
                }
            } while ((Environment.TickCount - startTime) < timeoutMilliseconds);
            return null;
        }

        private static string ConnectionFailedToSendMsgs(string result, Connection connection)
        {
            // Includes connection.Serial so the message identifies which device failed.
            return string.Format("Connection failed to send {0} to [{1}]", result, connection.Serial);
        }

        private static string TimedOutWaitingForReply(string result, int timeoutSeconds)
        {
            return
                string.Format("Timed-out at {0}s waiting for reply to {1}", timeoutSeconds, result);
        }

        private static string Ack(string result, RxMessage rxMessage)
        {
            // Reports the numeric code of the unexpected reply.
            return string.Format("{0} acknowledge failed with code {1}", result, rxMessage.Code);
        }
    }


}
