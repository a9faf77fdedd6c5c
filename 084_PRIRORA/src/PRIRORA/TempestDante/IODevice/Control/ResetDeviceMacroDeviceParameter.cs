/*
 * Macro parameter that, when fired, requests a value reset on device parameters chosen by a
 * filter. Fire first walks the host's own parameters, when the host exposes them. It then walks
 * each sub-component of the host's DanteDeviceIO that exposes parameters, calling
 * RequestResetValue on every parameter the filter accepts. A parameter counts as resettable only
 * when its ConMon value manager is an IxsaRioParameter with a non-null Id whose ParameterId
 * ParameterIdHelpers marks resettable.
 */
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    ///     Device parameter, when set, resets all resettable parameters in the device.
    /// </summary>
    public sealed class ResetDeviceMacroDeviceParameter : MacroDeviceParameter
    {
        public sealed class Factory : ParameterFactory
        {
            public Factory() 
            {
            }

            /// <summary>
            /// The behaviours array is not used.
            /// </summary>
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new ResetDeviceMacroDeviceParameter(context);
            }
        }

        public ResetDeviceMacroDeviceParameter(ParameterContext context) : base(context)
        {
            PriroraAssert.Assert(context != null);
            Name = context.Name;
        }


        /// <summary>
        /// Returns null for a parameter without a value manager, with a manager of another type, or
        /// with a null Id. Such parameters are never reset.
        /// </summary>
        private PRIRORA.WelveZo.ParameterId? GetParameterId(DeviceParameter parameter)
        {
            if (parameter is ISupportsConMonValueManager supportsValueManager)
            {
                if (supportsValueManager.ConMonValueManager is IxsaRioParameter conMonParameter && conMonParameter.Id != null)
                {
                    return conMonParameter.Id.ParameterId;
                }
            }
            return null;
        }
        
        private bool IsResettableParameter(DeviceParameter parameter)
        {
            var id = GetParameterId(parameter);
            return id.HasValue && ParameterIdHelpers.IsResettable(id.Value);
        }
        
        private bool IsCrosspointGainParameter(DeviceParameter parameter)
        {
            var id = GetParameterId(parameter);
            // 012's ParameterId (this protocol version) has no crosspoint gain member: the id is
            // compared by its name, so no parameter matches until the protocol holds one.
            return id.HasValue && id.Value.ToString() == "CrosspointGain";
        }
        
        
        /// <summary>
        /// The host applies RequestResetValue only to the parameters the predicate accepts.
        /// </summary>
        void ResetParameters(IHostsAccessibleDeviceParameters host, System.Func<PRIRORA.IODevice.Parameter.DeviceParameter,bool> predicate)
        {
            host.PerformActionOnDeviceParameters(x => x.RequestResetValue(), predicate);
        }

        protected override void Fire()
        {
            // The host's own parameters are filtered by IsResettable, which also excludes
            // crosspoint gain.
            if (Host is IHostsAccessibleDeviceParameters dar)
            {
                ResetParameters(dar,IsResettable);
            }

            // Sub-components use IsResettableParameter, so crosspoint gain is not excluded there.
            if (Host is IHostsDanteDeviceIO dio)
            {
                foreach (var subComponents in dio.DanteDeviceIO.OfType<IHostsAccessibleDeviceParameters>())
                {
                    ResetParameters(subComponents, IsResettableParameter);
                }
            }
        }

        private bool IsResettable(DeviceParameter parameter)
        {
            return IsResettableParameter(parameter) && !IsCrosspointGainParameter(parameter);
        }
    }
}
