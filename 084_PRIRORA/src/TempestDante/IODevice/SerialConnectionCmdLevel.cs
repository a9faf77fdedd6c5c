using System;
using PRIRORA.CmdInterp;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Abstract class for serial connection command classes.
    /// </summary>
    internal abstract class SerialConnectionCmd
    {
        protected readonly ISerialConnectionDeviceHost serialConnection;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialConnectionCmd"/> class.
        /// </summary>
        /// <param name="serialConnection">The SerialConnectionDeviceHost being programmed.</param>
        protected SerialConnectionCmd(ISerialConnectionDeviceHost serialConnection)
        {
            this.serialConnection = serialConnection;
        }
    }

    /// <summary>
    /// Class to encapsulate the Serial Connection diagnostics level.
    /// </summary>
    internal class SerialConnectionCmdLevel
    {
        /// <summary>
        /// The diagnostic commands for this level.
        /// </summary>
        private readonly CmdLevel cmdLevel;
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialConnectionCmdLevel"/> class.
        /// </summary>
        /// <param name="serialConnection">The SerialConnectionDeviceHost being programmed.</param>
        internal SerialConnectionCmdLevel(ISerialConnectionDeviceHost serialConnection)
        {
            this.cmdLevel = new CmdLevel("SerialConnection",
                                         "Diagnostics for the SerialConnection on the device.");

            // Each command registers itself on the level in its constructor, so the new instances
            // need not be kept, and this order sets the menu order. The property is used here
            // because it returns the field assigned just above.
            new SerialConnectionStatusCmd(serialConnection, CmdLevel);
            new SerialConnectionGetCmd(serialConnection, CmdLevel);
            new SerialConnectionSetCmd(serialConnection, CmdLevel);
            new SerialConnectionConnectCmd(serialConnection, CmdLevel);
            new SerialConnectionDisconnectCmd(serialConnection, CmdLevel);
        }

        /// <summary>
        /// Gets the CmdLevel to publish.
        /// </summary>
        public CmdLevel CmdLevel
        {
            get
            {
                return cmdLevel;
            }
        }
    }

    internal sealed class SerialConnectionConnectCmd : SerialConnectionCmd
    {
        public const string ServerAddressArgName = "serverAddress";
        public const string ServerPortArgName = "serverPort";

        private static readonly SwitchValueArgument ServerAddressArgument = new SwitchValueArgument('a', "serverAddress", "Address of the Server");
        private static readonly SwitchValueArgument ServerPortArgument = new SwitchValueArgument('p', "serverPort", "Port of the Server");

        public SerialConnectionConnectCmd(ISerialConnectionDeviceHost serialConnection, CmdLevel cmdLevel) : base(serialConnection)
        {
            cmdLevel.AddCmd(new Cmd("Connect",
                "Attempt to make a serial connection.",
                HandleCommand, SerialConnectionConnectCmd.ServerAddressArgument, SerialConnectionConnectCmd.ServerPortArgument));
        }

        /// <summary>
        /// Handles the connect command.
        /// </summary>
        /// <param name="args">The arguments passed to the command.</param>
        private void HandleCommand(UserArgumentValues args)
        {
            string serverAddress;
            // Missing arguments fall back to the connection's current address and port, so Connect
            // with no arguments reconnects to the same endpoint.
            if (!args.GetValueForArgument(ServerAddressArgName, out serverAddress))
            {
                serverAddress = this.serialConnection.ConnectionAddress;
            }

            string serverPortAsString;
            int serverPortAsInt;
            // A port that is present but not a number also falls back silently to the current port
            // rather than reporting an error.
            if (!args.GetValueForArgument(ServerPortArgName, out serverPortAsString) ||
                !int.TryParse(serverPortAsString, out serverPortAsInt))
            {
                serverPortAsInt = this.serialConnection.ConnectionPort;
            }

            // Any existing connection is dropped before the stored address and port are
            // overwritten. That way the disconnect message shows the old endpoint.
            if (this.serialConnection.IsConnected)
            {
                Console.WriteLine("Disconnecting from {0}:{1}", this.serialConnection.ConnectionAddress, this.serialConnection.ConnectionPort);
                this.serialConnection.SerialConnection.Disconnect(false);
            }

            Console.WriteLine("Connecting to {0}:{1}.", serverAddress, serverPortAsInt);

            // The new endpoint is stored before the update method is called, so the connection
            // state already holds it when that call runs.
            this.serialConnection.ConnectionAddress = serverAddress;
            this.serialConnection.ConnectionPort = serverPortAsInt;
            this.serialConnection.SerialConnection.Connect(serverAddress, serverPortAsInt);
        }
    }

    internal sealed class SerialConnectionDisconnectCmd : SerialConnectionCmd
    {
        public SerialConnectionDisconnectCmd(ISerialConnectionDeviceHost serialConnection, CmdLevel cmdLevel) : base(serialConnection)
        {
            cmdLevel.AddCmd(new Cmd("Disconnect",
                "Attempt to destroy a serial connection.",
                HandleCommand));
        }

        /// <summary>
        /// Handles the disconnect command.
        /// </summary>
        private void HandleCommand()
        {
            if (this.serialConnection.IsConnected)
            {
                Console.WriteLine("Disconnecting from {0}:{1}", this.serialConnection.ConnectionAddress, this.serialConnection.ConnectionPort);
                this.serialConnection.SerialConnection.Disconnect(false);
            }
        }
    }

    internal sealed class SerialConnectionGetCmd : SerialConnectionCmd
    {
        /// <summary>
        /// The name used to identify the parameter being provided.
        /// </summary>
        public const string ParameterArgName = "parameter";

        private static readonly MandatoryArgument ParameterArgument = new MandatoryArgument("parameter", "Parameter to query");
        public SerialConnectionGetCmd(ISerialConnectionDeviceHost serialConnection, CmdLevel cmdLevel) : base(serialConnection)
        {
            cmdLevel.AddCmd(new Cmd("GetCmd",
                "Send a Get Command to the serial connection. (Response data should be on SerialConnection Verbose trace)",
                HandleCommand, SerialConnectionGetCmd.ParameterArgument));
        }

        /// <summary>
        /// Handles the get command.
        /// </summary>
        /// <param name="args">The arguments passed to the command.</param>
        private void HandleCommand(UserArgumentValues args)
        {
            string controlData;
            // The argument is mandatory, so this branch is only hit if the parser lets a missing
            // value through. In that case the command does nothing.
            if (!args.GetValueForArgument(ParameterArgName, out controlData))
            {
                return;
            }
            this.serialConnection.SendGetMessage(controlData);
        }
    }

    internal sealed class SerialConnectionSetCmd : SerialConnectionCmd
    {
        /// <summary>
        /// The name used to identify the parameter being provided.
        /// </summary>
        public const string ParameterArgName = "parameter";

        /// <summary>
        /// The name used to identify the value being provided.
        /// </summary>
        public const string ValueArgName = "value";

        private static readonly MandatoryArgument ParameterArgument = new MandatoryArgument("parameter", "Parameter to modify");
        private static readonly MandatoryArgument ValueArgument = new MandatoryArgument("value", "Value to apply");

        public SerialConnectionSetCmd(ISerialConnectionDeviceHost serialConnection, CmdLevel cmdLevel)
            : base(serialConnection)
        {
            cmdLevel.AddCmd(new Cmd("SetCmd",
                "Send a Set Command to the serial connection.",
                HandleCommand,
                SerialConnectionSetCmd.ParameterArgument,
                SerialConnectionSetCmd.ValueArgument));
        }

        /// <summary>
        /// Handles the set command.
        /// </summary>
        /// <param name="args">The arguments passed to the command.</param>
        private void HandleCommand(UserArgumentValues args)
        {
            string controlData;
            if (!args.GetValueForArgument(ParameterArgName, out controlData))
            {
                return;
            }

            string value;
            if (!args.GetValueForArgument(ValueArgName, out value))
            {
                return;
            }

            this.serialConnection.SendSetMessage(controlData, value);
        }
    }

    /// <summary>
    /// Class to encapsulate the status information about a Serial Connection.
    /// </summary>
    internal sealed class SerialConnectionStatusCmd : SerialConnectionCmd
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialConnectionStatusCmd"/> class.
        /// </summary>
        /// <param name="serialConnection">The SerialConnectionDeviceHost being programmed.</param>
        /// <param name="cmdLevel">The level the command is added to.</param>
        public SerialConnectionStatusCmd(ISerialConnectionDeviceHost serialConnection, CmdLevel cmdLevel)
            : base(serialConnection)
        {
            cmdLevel.AddCmd(new Cmd("STatus",
                                          "Show serial connection state.",
                                          HandleCommand));
        }
        /// <summary>
        /// Handles the status command.
        /// </summary>
        private void HandleCommand()
        {
            Console.WriteLine("Serial Connection Allowed = {0} ", this.serialConnection.ConnectionAllowedDebugString);
            Console.WriteLine("Serial Connection Status = {0} ({1}:{2})", this.serialConnection.IsConnected ? "Connected" : "Not Connected", this.serialConnection.ConnectionAddress, this.serialConnection.ConnectionPort);
            // SerialConnection may be null, so it is checked before the retry state is queried. The
            // status lines above do not depend on it.
            if (this.serialConnection.SerialConnection != null && this.serialConnection.SerialConnection.IsRetrying())
            {
                Console.WriteLine("Serial Connection Retry is In Progress");
            }
        }
    }
}
