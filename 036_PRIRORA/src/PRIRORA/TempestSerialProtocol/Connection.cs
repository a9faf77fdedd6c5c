using System;
using System.Diagnostics;
using PRIRORA.SerialFramework;
using PRIRORA.Severity;

namespace PRIRORA.TempestSerialProtocol
{
    public class Connection : SerialFramework.Connection
    {
        public Connection(String deviceId,CommsDriver commsDriver)
            :base(deviceId,commsDriver)
        {
        }

        static private readonly SeverityTraceSource parentCategory = new SeverityTraceSource("Connection");

        public override void Close()
        {
            parentCategory.TraceEvent(TraceEventType.Information, 0, "Close() called for device '{0}'", Serial);
            base.Close();
        }

        /// <summary>
        /// Synchronous rx method.
        /// This method will block until a start byte is received from the meter
        /// or the timeOutSeconds field elapses.
        /// Only one transaction is supported on this method at a time.
        /// Uses an RxMessage from a message pool, so don't call again
        /// until the last message is returned.
        /// </summary>
        /// <param name="timeOutSeconds"></param>
        /// <returns>Null if no message was received, the message if one was received</returns>
        public RxMessage Receive(Int32 timeOutSeconds)
        {
            RxMessage rxMessage = null;
            try
            {
                Byte[] syncByte = new Byte[1];
                do
                {
                    // Bytes other than the start code are discarded, so a receive can begin
                    // mid-stream and still resync. Each read gets the full timeout, so stray bytes
                    // can keep this waiting longer than timeOutSeconds.
                    if (!ReadWhenReady(syncByte, 1, timeOutSeconds))
                    {
                        return null;
                    }
                } while (syncByte[0] != TxMessage.StartCode);
                // The message is taken only after a start byte arrives, so a timeout while hunting
                // for sync never touches the pool.
                rxMessage = RxMessage.Allocate();
                // Have got a sync byte, get the rest of the header.
                if (!ReadWhenReady(rxMessage.HeaderBuffer, rxMessage.HeaderLength, 0))
                {
                    // Every failure path must hand the message back, or the pool's allocated count
                    // drifts upward.
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return null;
                }
                // Get the payload.
                if (!ReadWhenReady(rxMessage.PayloadBuffer, rxMessage.PayloadLength + 1u, 0))
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return null;
                }
                // A failed checksum is treated like no reply; the caller cannot tell it apart from
                // a timeout.
                if (!rxMessage.CheckCrc())
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return null;
                }
                return rxMessage;
            }
            catch (Exception ex)
            {
                parentCategory.TraceEvent(TraceEventType.Error, 0, "Receive: Exception: " + ex.Message);
                // Null when the exception came before allocation, so nothing is returned to the
                // pool twice.
                if (rxMessage != null)
                {
                    RxMessage.Return(rxMessage);
                    rxMessage =null;
                }
            }
            return null;
        }
    }
}
