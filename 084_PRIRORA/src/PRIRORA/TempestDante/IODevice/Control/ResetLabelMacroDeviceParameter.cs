/*
 * Macro parameter that removes the host's label when fired and is read-only while the label is
 * empty. The constructor checks the label at once if the host's parameters are ready. Otherwise it
 * waits for DeviceParametersReadyChanged and unhooks after the first event. CheckLabel subscribes
 * to the label parameter's updates, so the read-only state is recomputed on every label change.
 * Fire and the read-only logic act only when the host implements INamed.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Control
{
    public sealed class ResetLabelMacroDeviceParameter : MacroDeviceParameter
    {
        public sealed class Factory : ParameterFactory
        {
            public Factory() 
            {
            }

            protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new ResetLabelMacroDeviceParameter(context);
            }
        }
        
        public ResetLabelMacroDeviceParameter(ParameterContext context) : base(context)
        {
            PriroraAssert.Assert(context != null);
            Name = context.Name;
            if (Host is IHostsAccessibleDeviceParameters dap)
            {
                if (dap.DeviceParametersReady)
                {
                    CheckLabel();
                }
                else
                {
                    // Deferred until ready, because the label parameter may not exist yet.
                    dap.DeviceParametersReadyChanged += HandleLoaded;
                }
            }
        }

        private void HandleLoaded(object sender, EventArgs e)
        {
            if (sender is IHostsAccessibleDeviceParameters dap)
            {
                // Unhooked so that CheckLabel runs once from this event. Otherwise each ready
                // change would subscribe HandleLabelChange again.
                dap.DeviceParametersReadyChanged -= HandleLoaded;
            }

            CheckLabel();
        }
        
        private void CheckLabel()
        {
            
            // If the label parameter is still null here, no subscription is made. Later label
            // changes then leave the read-only state as computed now.
            if (Host is INamed named && named.LabelParameter != null)
            {
                named.LabelParameter.ValueUpdated += HandleLabelChange;
            }
            UpdateReadOnlyState();
        }
        
        private void HandleLabelChange(object sender, ParameterValueUpdatedEventArgs<string> e)
        {
            UpdateReadOnlyState();
        }

        private void UpdateReadOnlyState()
        {
            if (Host is INamed named)
            {
                // Example: a null or empty label makes the macro read-only, and "Mic 1" makes it
                // writable.
                UpdateReadOnly(this, named.LabelParameter?.FormattedValue == null || named.LabelParameter.FormattedValue.Length == 0, true);
            }
        }



        protected override void Fire()
        {
            if (Host is INamed named)
            {
                // Passes null to RequestRemoveLabel and ignores its result.
                named.RequestRemoveLabel(null);
            }
        }
    }
}
