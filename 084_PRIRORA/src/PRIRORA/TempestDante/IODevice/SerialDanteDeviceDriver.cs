/*
 * Base for Dante device drivers that exchange text with their device over a TCP connection held by
 * SerialConnection. Subclasses supply the endpoint, the framing and the parsing; received text
 * passes through ProcessData to be split into messages, and then through ParseAndProcessMessage
 * for each message. Changes to online state, permission, address or port all lead to
 * RestartConnection, which reconnects only when the connection is allowed, the driver is online
 * and an address is set. Each connection-state change refreshes the parameters that implement
 * ISerialDeviceParameter: they are marked read-only while disconnected and asked to re-read their
 * value. Parameters can also register under a trimmed name so subclasses can find them from
 * incoming messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice.Control;
using TempestDante.IODevice;

namespace PRIRORA.TempestDante.IODevice
{
    public abstract class SerialDanteDeviceDriver<TDeviceParameterId> : PriroraDanteDeviceDriver<TDeviceParameterId>,
            ISerialConnectionDeviceHost, IHostsSerialConnection
        where TDeviceParameterId : struct
    {
        /// <summary>
        /// Owned by this driver. Its handlers are attached in the constructor and detached in
        /// Dispose.
        /// </summary>
        private readonly SerialConnection connection = new SerialConnection();
        /// <summary>
        /// Keyed by trimmed parameter name, and filled only through RegisterForParameterUpdates.
        /// </summary>
        private readonly Dictionary<string, DeviceParameter> registeredParameters = new Dictionary<string, DeviceParameter>();

        protected SerialDanteDeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
            // The handler is installed before any connection exists, so data from the first
            // connect already reaches OnDataReceived.
            connection.SetDataHandler(OnDataReceived);
            connection.ConnectionChanged += OnConnectionStateChanged;
        }

        public abstract bool IsConnectionAllowed { get; }

        protected abstract string ConnectionAllowedDebugString { get; }

        protected abstract string ConnectionAddress { get; set; }

        protected abstract int ConnectionPort { get; set; }

        public abstract bool SendGetMessage(string command);

        public abstract bool SendSetMessage(string parameter, string value);

        protected abstract bool ParseAndProcessMessage(string message);

        protected abstract bool BuildData(IEnumerable<string> messages, out string data);

        protected abstract bool ProcessData(string dataToParse, out string[] messages);

        string ISerialConnectionDeviceHost.ConnectionAllowedDebugString => ConnectionAllowedDebugString;

        SerialConnection ISerialConnectionDeviceHost.SerialConnection => connection;

        string ISerialConnectionDeviceHost.ConnectionAddress
        {
            get => ConnectionAddress;
            set => ConnectionAddress = value;
        }

        int ISerialConnectionDeviceHost.ConnectionPort
        {
            get => ConnectionPort;
            set => ConnectionPort = value;
        }

        /// <summary>
        /// Gathers the serial parameters of the driver itself and of every input of the audio IO
        /// collection. For example, while disconnected each one gets
        /// UpdateReadOnly("IsSerialConnected", true, true) and is then asked to refresh from the
        /// host.
        /// </summary>
        private void RefreshSerialParameters()
        {
            var list = new List<DeviceParameter>();
            list.AddRange(GetDeviceParametersOfType<DeviceParameter>()
                .Where(x => x is ISerialDeviceParameter));

            var audioDeviceIoCollection = GetDeviceIOCollection(SubHostId.Audio);
            if (audioDeviceIoCollection != null)
                foreach (var danteDeviceIo in audioDeviceIoCollection.Inputs.Cast<DanteDeviceIO>())
                    list.AddRange(danteDeviceIo.GetDeviceParametersOfType<DeviceParameter>()
                        .Where(x => x is ISerialDeviceParameter));

            var isConnected = connection.IsConnected;
            list.ForEach(x => x.UpdateReadOnly("IsSerialConnected", !isConnected, true));

            list.OfType<ISerialDeviceParameter>().ForEach(x => x.TryRefreshValueFromHost());
        }

        /// <summary>
        /// Serial parameters exist only once IO is built, so they are refreshed here to pick up the
        /// current connection state.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            base.HandleBuiltAndRegisteredIO();
            RefreshSerialParameters();
        }


        protected override void HandleIsOnlineChanged()
        {
            // The connection is restarted before the base handling runs, using the new IsOnline
            // value.
            RestartConnection();
            base.HandleIsOnlineChanged();
        }

        protected virtual void HandleConnectionAllowedChanged()
        {
            RestartConnection();
        }

        protected virtual void HandleConnectionAddressChanged()
        {
            RestartConnection();
        }

        protected virtual void HandleConnectionPortChanged()
        {
            RestartConnection();
        }

        /// <summary>
        /// The default ignores isConnected and rereads the state inside RefreshSerialParameters.
        /// This can run on the connection's retry or read thread, because SerialConnection raises
        /// its event from there.
        /// </summary>
        protected virtual void HandleConnectionStateChanged(bool isConnected)
        {
            RefreshSerialParameters();
        }

        bool IHostsSerialConnection.IsConnected => connection.IsConnected;

        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
            HandleConnectionStateChanged(connection?.IsConnected ?? false);
        }

        /// <summary>
        /// Returns false for a null name. Because Dictionary.Add is used, a second registration
        /// under the same trimmed name throws ArgumentException; for example, " Gain" and "Gain"
        /// collide.
        /// </summary>
        public bool RegisterForParameterUpdates(string parameterName, DeviceParameter parameter)
        {
            if (parameterName == null)
                return false;

            registeredParameters.Add(parameterName.Trim(), parameter);
            return true;
        }

        protected bool TryGetRegisteredParameterForName(string parameterName, out DeviceParameter parameter)
        {
            parameter = null;

            // The lookup name is trimmed the same way as at registration.
            return parameterName != null && registeredParameters.TryGetValue(parameterName.Trim(), out parameter);
        }

        /// <summary>
        /// If ProcessData fails, the whole chunk is dropped. One malformed message is traced but
        /// does not stop the messages after it.
        /// </summary>
        private void OnDataReceived(string data)
        {
            if (ProcessData(data, out var messages))
            {
                foreach (var message in messages)
                {
                    if (!ParseAndProcessMessage(message))
                    {
                        Trace.TraceEvent(TraceEventType.Information, 0, "ClientReadCallback: Malformed Message");
                    }
                }
            }
        }

        /// <summary>
        /// Disconnect(false) also stops retrying. Connect only starts the background retry thread,
        /// so the actual connect and its state event arrive later on that thread.
        /// </summary>
        private void RestartConnection()
        {
            connection?.Disconnect(false);
            if (IsConnectionAllowed && IsOnline && !string.IsNullOrWhiteSpace(ConnectionAddress))
            {
                connection?.Connect(ConnectionAddress, ConnectionPort);
            }
        }

        protected void SendData(string dataToSend)
        {
            connection?.SendData(dataToSend);
        }

        /// <summary>
        /// Only managed cleanup happens when disposing, and the base Dispose runs in every case
        /// through finally. The handlers are detached before Disconnect, so its state event no
        /// longer reaches this driver.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing == false) return;
                registeredParameters.Clear();
                connection.ConnectionChanged -= OnConnectionStateChanged;
                connection?.SetDataHandler(null);
                ConnectionAddress = null;
                ConnectionPort = default;
                connection?.Disconnect();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
