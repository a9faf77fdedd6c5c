/*
 * Projects each of a driver's parameters to its net parameter and wraps them in a read-only
 * distinct collection, so they can be connected or disconnected as one set.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;
using System.Linq;

namespace IODevice.GenericControl
{
    internal static class NetworkInfo
    {
        public static ReadOnlyDistinctCollection<Parameter> ConnectConfig(this DeviceDriverBase driver)
        {
            return new ReadOnlyDistinctCollection<Parameter>(driver.Parameters.Select((DeviceParameter parameter) => parameter.NetParameter));
        }
    }
}
