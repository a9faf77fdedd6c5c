/*
 * Device parameter whose native value is a string exchanged over a serial connection under a
 * parameter name. It keeps three timestamped values: the outbound value requested locally, the
 * value last sent, and the inbound string last accepted from the device. Zero ticks mean none.
 * SetValueInHost stores the outbound value and calls CheckWhetherToSendMessage only when no send
 * task is running, and HandleSendCompleted calls it again after a send. Inbound values are
 * rejected while the outbound value is newer than the last sent one, so a device report cannot
 * overwrite a pending local change.
 */
using System.Threading.Tasks;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Message.Outbound.DeviceInitiating.Serial;
using PRIRORA.Serial;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Logging;

namespace PRIRORA.TempestDante.IODevice.Control
{
    public abstract partial class SerialDeviceParameter<TFormattedValue> : DeviceParameter<string, TFormattedValue>, ISerialDeviceParameter
    {
        /// <summary>
        /// Used both to register for updates and as the target of get messages.
        /// </summary>
        private readonly string _parameterName;

        private IHostsSerialConnection _serialConnection;

        // Only allow one send message to be outstanding at a time.
        private Task _sendTask;

        private ulong _sentValueModifiedTicks;
        private TFormattedValue _sentValue;
        
        private ulong _outboundValueModifiedTicks;
        private TFormattedValue _outboundValue;

        private ulong _inboundValueModifiedTicks;
        private string        _inboundValue;

        protected SerialDeviceParameter(IHostsDeviceParameters host, string serialParameterName) : base(host)
        {
            _parameterName = serialParameterName;
        }

        /// <summary>
        /// True while a locally requested value has not yet been sent.
        /// </summary>
        private bool HaveUnsetOutboundValue => _outboundValueModifiedTicks > _sentValueModifiedTicks;
        
        private bool HaveInboundValue => _inboundValueModifiedTicks != 0UL;

        private bool HaveSentValue => _sentValueModifiedTicks != 0UL;

        /// <summary>
        /// Example: sent at 100 ticks and inbound at 150 gives the inbound value, while sent at 200
        /// and inbound at 150 gives the sent value. Equal ticks favour the inbound value. If only
        /// one exists it is used, and if neither exists the default is returned.
        /// </summary>
        private TFormattedValue MostRecentValue
        {
            get
            {
                // Runs even without an inbound value, in which case the converted result is not
                // used.
                ConvertNativeValueToFormattedValue(_inboundValue, out var inboundFormattedValue);
                if (HaveSentValue && HaveInboundValue)
                {
                    return _sentValueModifiedTicks <= _inboundValueModifiedTicks ? inboundFormattedValue : _sentValue;
                }

                if (HaveSentValue)
                {
                    return _sentValue;
                }

                if (HaveInboundValue)
                {
                    return inboundFormattedValue;
                }

                return default(TFormattedValue);
            }
        }

        /// <summary>
        /// Only the first non-null connection is kept, and later calls are ignored. Registering
        /// also requests the current value from the device.
        /// </summary>
        void ISerialDeviceParameter.RegisterSerialConnectionHost(IHostsSerialConnection serialConnection)
        {
            if (serialConnection == null || _serialConnection != null)
            {
                return;
            }
            _serialConnection = serialConnection;
            _serialConnection.RegisterForParameterUpdates(_parameterName, this);
            TryRefreshValueFromHost();
        }

        public bool TryRefreshValueFromHost()
        {
            // A null or disconnected connection sends nothing and returns false.
            if (_serialConnection?.IsConnected ?? false)
            {
                _serialConnection.SendGetMessage(_parameterName);
                return true;
            }
            return false;
        }

        protected override bool SetValueInHost(TFormattedValue formattedValue)
        {
            if (_serialConnection == null)
            {
                return false;
            }
            // Stamping the time makes HaveUnsetOutboundValue true, so inbound values are rejected
            // until this value is sent.
            _outboundValueModifiedTicks = EnvironmentEx.TickCount64;
            _outboundValue = formattedValue;
            // While a send is in flight, only the stored value changes. The method still returns
            // true because the value is held as outbound.
            if (_sendTask == null || _sendTask.IsCompleted)
            {
                CheckWhetherToSendMessage();
            }
            return true;
        }

        public override bool ProcessNativeValue(string nativeValue, bool isValueFromBulkStatus)
        {
            // Returning false rejects the device value in favour of the pending local one.
            if (HaveUnsetOutboundValue)
            {
                return false;
            }
            var res = base.ProcessNativeValue(nativeValue, isValueFromBulkStatus);
            if (res)
            {
                // The value and its time are recorded only when the base accepted the value.
                _inboundValueModifiedTicks = EnvironmentEx.TickCount64;
                _inboundValue              = nativeValue;
            }
            return res;
        }
        public sealed override bool GetCurrentNativeValue(out string nativeValue)
        {
            // Before any inbound value this returns false, with nativeValue null.
            nativeValue = _inboundValue;
            return HaveInboundValue;
        }

        private void HandleSendCompleted(Task task)
        {
            CheckWhetherToSendMessage();
        }
    }
}
