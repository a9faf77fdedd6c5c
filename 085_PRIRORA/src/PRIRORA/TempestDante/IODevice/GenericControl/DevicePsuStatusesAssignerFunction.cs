/*
 * Publishes one on/off status per device input to a scribble strip. For each input of the attached
 * Dante driver it takes the first parameter whose name contains "Status" and subscribes to that
 * parameter's ValueUpdated. On any change it re-reads every status and sends the whole list again
 * through the base Refresh cycle. Output counts as valid only while a driver is attached and at
 * least one input has such a parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    public class DevicePsuStatusesAssignerFunction : DeviceStatusAssignerFunction
    {
        /// <summary>
        /// Initial display value shared by every instance: an empty list, used until statuses can
        /// be read.
        /// </summary>
        private static readonly BoolListValueEventArgs emptyValue = new BoolListValueEventArgs();

        public DevicePsuStatusesAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.ScribbleStrip, emptyValue)
        {
        }

        protected override bool CanGenerateOutput
        {
            get { return base.CanGenerateOutput && GetStatuses() != null && GetStatuses().Count > 0; }
        }

        private List<SwitchDeviceParameter> GetStatusParameters(
            DanteDeviceDriver deviceDriver)
        {
            var ioCollection =
                deviceDriver?.GetDeviceIOCollection(
                    SubHostId.Unspecified);
            // Null when there is no driver or no IO collection. An input without a Status
            // parameter yields null, which WhereNotNull drops, so three inputs with the second
            // lacking one give a two-entry list. A match that is not a SwitchDeviceParameter makes
            // Cast throw.
            return ioCollection?.Inputs.Select(io => io.DeviceParameters.FirstOrDefault(parameter => parameter.Name.Contains("Status")))
                .Cast<SwitchDeviceParameter>()
                .WhereNotNull()
                .ToList();
        }

        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // The base setter has already stored the new driver, so handlers are moved from the
            // old parameters to the new ones before base.HandleDeviceChanged refreshes the
            // display.
            if (oldDeviceDriver != null)
            {
                var oldParameters = GetStatusParameters(oldDeviceDriver);
                if (oldParameters != null)
                {
                    foreach (var parameter in oldParameters)
                        parameter.ValueUpdated -= OnStatusUpdated;
                }
            }
            var danteDeviceDriver = DanteDeviceDriver;
            if (danteDeviceDriver != null)
            {
                var parameters = GetStatusParameters(danteDeviceDriver);
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                        parameter.ValueUpdated += OnStatusUpdated;
                }
            }
            base.HandleDeviceChanged(oldDeviceDriver);
        }

        protected override void RefreshDisplays()
        {
            var statuses = GetStatuses();
            if (statuses != null && statuses.Count > 0)
                SendToDisplays(new BoolListValueEventArgs(statuses));
        }

        private List<bool> GetStatuses()
        {
            var parameters = GetStatusParameters(DanteDeviceDriver);
            return parameters?.Select(parameter => parameter.FormattedValue).ToList();
        }

        private void OnStatusUpdated(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}
