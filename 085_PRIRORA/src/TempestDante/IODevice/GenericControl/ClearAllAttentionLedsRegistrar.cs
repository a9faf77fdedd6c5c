using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Registers the Clear All Attention parameters of hosted devices with the global clear all attention LEDs function.
    /// </summary>
    internal class ClearAllAttentionLedsRegistrar
    {
        /// <summary>
        /// Null until Initialise runs; the integration handler looks up controllers through it, so
        /// devices integrated before then are never registered.
        /// </summary>
        private DevicesMonitor deviceControllers;

        /// <summary>
        ///     Prevent direct instantiation.
        /// </summary>
        private ClearAllAttentionLedsRegistrar()
        {
        }

        /// <summary>
        ///     Synchronous thread safe singleton.
        /// </summary>
        public static ClearAllAttentionLedsRegistrar Instance => instance.Value;

        /// <summary>
        /// Lazy with its default thread safety mode builds exactly one instance even when several
        /// threads read Instance at once.
        /// </summary>
        private static readonly Lazy<ClearAllAttentionLedsRegistrar> instance = new Lazy<ClearAllAttentionLedsRegistrar>(() => new ClearAllAttentionLedsRegistrar());

        /// <summary>
        ///     Sets this "semi singleton" up with the given device controllers.
        /// </summary>
        /// <param name="deviceControllers"> The device controllers we are using.</param>
        internal void Initialise(DevicesMonitor deviceControllers)
        {
            // Initialise may run only once; a second call would also subscribe the handler a
            // second time and register each clear function twice.
            PriroraAssert.Assert(this.deviceControllers == null);

            this.deviceControllers = deviceControllers;

            // Only devices integrated after this subscription are seen; devices already hosted are
            // not registered here.
            DanteDevicesHost.Instance.HostedDevices.HostedDeviceIntegrated += HandleHostedDeviceIntegrated;
        }

        /// <summary>
        ///     Registers the clear all attention function of a newly integrated device.
        /// </summary>
        private void HandleHostedDeviceIntegrated(object sender, DeviceEventArgs e)
        {
            // Non-Dante drivers are ignored, since only DanteDeviceDriver exposes a clear all
            // attention parameter.
            var danteDeviceDriver = e.DeviceDriver as DanteDeviceDriver;

            if (danteDeviceDriver == null)
            {
                return;
            }

            // Here kind of duplicates code from the individual editor settings' FunctionController.Implement().
            DeviceParameter clearAllAttentionParameter = danteDeviceDriver.GetClearAllAttentionDeviceParameter();

            // Devices without a clear all attention parameter have nothing to register.
            if (clearAllAttentionParameter == null)
            {
                return;
            }

            // Either lookup may find nothing; the null-conditional chain then yields null and the
            // device is skipped.
            ParameterController parameterController =
                deviceControllers.GetDeviceControllerForHostingIndex(danteDeviceDriver.IndexOnHost)
                    ?.GetParameterControllerForParameter(clearAllAttentionParameter.NetParameter);

            // Only a bool function can be registered with the global clearing function; any other
            // kind is left out silently.
            if (parameterController?.GenericFunction is BoolGenericFunction clearAllAttentionFunction)
            {
                GlobalClearAllAttentionLedsFunction.Instance.RegisterAttentionLedsClearingFunction(clearAllAttentionFunction);
            }
        }
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(
            // ReSharper disable once UnusedParameter.Local
            string str)
        {
        }
    }
}
