/*
 * Extension methods that assemble ownership enforcers and contexts for devices. Each builder wraps
 * the device's net hosts or components, together with a parameter lookup, into an ownership
 * context and passes it to a new enforcer.
 */
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    public static class OwnershipExtensions
    {
        public static LocalOwnershipEnforcer<TDeviceParameterId> BuildLocalOwnershipEnforcer<TDeviceParameterId>(
            this DanteDeviceDriver<TDeviceParameterId> danteDeviceDriver) where TDeviceParameterId : struct
        {
            // A driver has a single NetHost, so the context gets a one-element array, and
            // parameters are looked up by indexing ParametersById.
            return new LocalOwnershipEnforcer<TDeviceParameterId>(new OwnershipContext<TDeviceParameterId>(
                new Host[] { danteDeviceDriver.NetHost }, id => danteDeviceDriver.ParametersById[id]));
        }

        public static LocalOwnershipEnforcer<TParameterId> BuildLocalOwnershipEnforcer<TParameterId>(
            this DanteDeviceIO<TParameterId> danteDeviceIO) where TParameterId : struct
        {
            return new LocalOwnershipEnforcer<TParameterId>(
                new OwnershipContext<TParameterId>(
                    danteDeviceIO.NetComponents,
                    danteDeviceIO.GetDeviceParameter<DeviceParameter>));
        }

        /// <summary>
        /// The state parameter is supplied explicitly here and passed to a
        /// SpecifiedOwnershipContext, and the result is the non-generic enforcer.
        /// </summary>
        public static LocalOwnershipEnforcer BuildLocalOwnershipEnforcer<TParameterId>(
            this DanteDeviceIO<TParameterId> danteDeviceIO,
            LocalOwnershipStateDeviceParameter stateParameter) where TParameterId : struct
        {
            return new LocalOwnershipEnforcer(
                new SpecifiedOwnershipContext<TParameterId>(
                    stateParameter, danteDeviceIO.NetComponents, danteDeviceIO.GetDeviceParameter<DeviceParameter>));
        }

        /// <summary>
        /// Only DanteDeviceIO entries implementing IOwnable contribute, and the sequence is lazy,
        /// so it is evaluated again on each enumeration.
        /// </summary>
        public static IEnumerable<IOwnershipContext> ChannelOwnershipContexts(this IHostsDanteDeviceIO deviceIOHost)
        {
            return deviceIOHost.DanteDeviceIO.OfType<IOwnable>().Select(ownable => ownable.OwnershipContext);
        }
    }
}
