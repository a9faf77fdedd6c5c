/*
 * Serial connection host contract: connected and allowed flags, plus registration, get and set
 * messages keyed by parameter name, each returning bool.
 */
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IHostsSerialConnection
    {
        bool IsConnected { get; }
        bool IsConnectionAllowed { get; }

        bool RegisterForParameterUpdates(string parameterName, DeviceParameter parameter);

        bool SendGetMessage(string parameterName);

        bool SendSetMessage(string parameterName, string value);
    }
}
