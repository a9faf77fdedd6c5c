/*
 * Marks every parameter in a sequence as owning its state by setting PropagationPolicy to
 * OwnsState. The sequence is enumerated once, and an empty one changes nothing.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante.IODevice
{
    public static class DanteIoDeviceParameterExtensions
    {
        public static void ConfigureStatePropagationPolicy(this IEnumerable<DeviceParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                parameter.PropagationPolicy = PropagationPolicy.OwnsState;
            }
        }
    }
}
