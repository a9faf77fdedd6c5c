/*
 * Makes a set of device parameters read-only while an auto-pad switch is engaged. The static
 * constructor collects, for each TParameterId, the enum entries that carry
 * ReadOnlyWhileAutoPadEngaged. The constructor picks the matching parameters from a provider.
 * Nothing is mirrored until SetAutoPadParameter supplies the switch and subscribes to its preview
 * updates, and Dispose unsubscribes and clears the stored switch.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    public sealed class AutoPadReadOnlyHandler<TParameterId> : HardwareObject where TParameterId : struct
    {
        private static readonly HashSet<TParameterId> AppliesReadOnly;
        private SwitchDeviceParameter autoPadParameter;
        private readonly DeviceParameter[] appliesReadOnlyParameters;

        public AutoPadReadOnlyHandler(IHostsAccessibleDeviceParameters<TParameterId> parametersProvider)
        {
            // May be empty, in which case switch changes are still received but change nothing.
            appliesReadOnlyParameters = parametersProvider.ParametersById
                                    .Where(kvp => AppliesReadOnly.Contains(kvp.Key))
                                    .Select(kvp => kvp.Value)
                                    .ToArray();
        }

        static AutoPadReadOnlyHandler()
        {
            AppliesReadOnly = new HashSet<TParameterId>(
                AttributeHelpers.GetFromEnumEntries<TParameterId, ReadOnlyWhileAutoPadEngagedAttribute>()
                .Where(pair => pair.Value != null)
                .Select(pair => pair.Key)
            );
        }

        /// <summary>
        /// Each call subscribes to the given switch, but Dispose unsubscribes only from the one
        /// stored last. A null argument is dereferenced on the next line and throws
        /// NullReferenceException.
        /// </summary>
        public void SetAutoPadParameter(SwitchDeviceParameter autoPadParameter)
        {
            this.autoPadParameter = autoPadParameter;
            this.autoPadParameter.PreviewValueUpdated += OnAutoPadChange;
        }

        private void MirrorSwitchToChannels(bool autoPadEngaged)
        {
            foreach (DeviceParameter param in this.appliesReadOnlyParameters)
            {
                // The stored switch object is passed as the first argument for every parameter, on
                // every call.
                param.UpdateReadOnly(this.autoPadParameter, autoPadEngaged, appliedDuringReset: true);
            }
        }


        private void OnAutoPadChange(object sender, ParameterValueEventArgs<bool> args)
        {
            MirrorSwitchToChannels(args.Value);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Copied to a local and null-checked because Dispose may run before
                    // SetAutoPadParameter was ever called.
                    SwitchDeviceParameter localRef = this.autoPadParameter;
                    if (localRef != null)
                    {
                        localRef.PreviewValueUpdated -= OnAutoPadChange;
                    }
                    this.autoPadParameter = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
