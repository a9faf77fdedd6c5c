/*
 * Offers an extension that collects the NetParameter of each parameter on a device driver into a
 * distinct read-only collection.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    internal static class DeviceDriverExtensions
    {
        public static ReadOnlyDistinctCollection<Parameter> SelectNetParameters(this DeviceDriverBase device)
        {
            // The caller must pass a non-null driver. DeviceController asserts the same thing
            // before it calls this.
            PriroraAssert.Assert(device != null);
            return new ReadOnlyDistinctCollection<Parameter>(device.Parameters.Select(parameter => parameter.NetParameter));
        }
    }
}
