/*
 * Sends a block of bytes to a named device. It looks the device up through the messaging gateway
 * and hands the bytes to the device's serial data stream component. Each failure is traced and
 * reported as false rather than thrown: an unknown device, a missing component or a rejected
 * request.
 */
using System.Diagnostics;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo.Device;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteUpdateServer
{
    public static class SerialDataDispatcher
    {
        private static readonly SeverityTraceSource TRACE_SOURCE = new SeverityTraceSource("SerialDataDispatcher");
        
        /// <summary>
        ///     Sends serial data to target device
        /// </summary>
        public static bool SendSerialData(string targetDeviceName, byte[] bytes, uint length = 0)
        {
            PriroraAssert.Assert(bytes != null);
            
            Device targetDevice = targetDeviceName.GetDevice();
            // Devices that the gateway has not built come back null here.
            IxsaRio priroraDevice = SerialUpdateManager.Instance.MessagingGateway.GetDevice(targetDevice);

            if (priroraDevice == null)
            {
                TRACE_SOURCE.TraceEvent(TraceEventType.Error, 0, "SendSerialData({0}) no PRIRORA ConMon device.",
                    targetDeviceName);
                return false;
            }

            IxsaRioComponent serialDataComponent =
                priroraDevice.ComponentLookup.GetComponent(SerialDataStreamComponent.ComponentId);
            if (serialDataComponent == null)
            {
                TRACE_SOURCE.TraceEvent(TraceEventType.Error, 0,
                    "SendSerialData({0}) no PRIRORA ConMon serial data stream component.", targetDeviceName);
                return false;
            }

            // A length of zero sends the whole array. Otherwise the first length bytes are sent,
            // so 10 bytes with length 4 sends bytes 0 to 3, and a length beyond the array sends
            // all of it.
            byte[] sendBytes = length == 0 ? bytes : bytes.Take((int) length).ToArray();
            
            if (!serialDataComponent.RequestSetState(sendBytes, false, true))
            {
                TRACE_SOURCE.TraceEvent(TraceEventType.Error, 0,
                    "SendSerialData({0}) PRIRORA ConMon device serial data stream component rejected request.",
                    targetDeviceName);
                return false;
            }
            
            return true;
        }
    }
}
