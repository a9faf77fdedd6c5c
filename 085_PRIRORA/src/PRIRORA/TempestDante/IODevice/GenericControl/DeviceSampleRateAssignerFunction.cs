/*
 * Tracks the attached driver's AudioSampleRate. On each device change the handler moves from the
 * old driver to the new one, and every AudioSampleRateChanged event re-reads the rate and sends it
 * as an enum value. Output is marked invalid while no rate can be read, and nothing is sent then.
 */
using System;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    /// <summary>
    /// Shows the current device's audio sample rate on a scribble strip, starting at NoSampleRate
    /// until a device is set.
    /// </summary>
    public class DeviceSampleRateAssignerFunction : DeviceStatusAssignerFunction
    {
        private static readonly EnumValueEventArgs<SampleRate> defaultValue = new EnumValueEventArgs<SampleRate>(SampleRate.NoSampleRate);

        public DeviceSampleRateAssignerFunction(FunctionId functionId) : base(functionId, DisplayAs.DisplayAsEnum, defaultValue)
        {
        }

        protected override bool CanGenerateOutput
        {
            get
            {
                if (base.CanGenerateOutput)
                    return GetSampleRate() != null;
                return false;
            }
        }

        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            if (oldDeviceDriver != null)
                oldDeviceDriver.AudioSampleRateChanged -= OnSampleRateChanged;
            var danteDeviceDriver = DanteDeviceDriver;
            if (danteDeviceDriver != null)
                danteDeviceDriver.AudioSampleRateChanged += OnSampleRateChanged;
            // Called after the subscription swap so the refresh sees the new driver and later rate
            // changes are caught.
            base.HandleDeviceChanged(oldDeviceDriver);
        }

        protected override void RefreshDisplays()
        {
            var sampleRate = GetSampleRate();
            if (sampleRate != null)
                SendToDisplays(new EnumValueEventArgs<SampleRate>(sampleRate.Value));
        }

        /// <summary>
        /// Null whenever no Dante driver is attached, which makes CanGenerateOutput false.
        /// </summary>
        private SampleRate? GetSampleRate()
        {
            return DanteDeviceDriver?.AudioSampleRate;
        }

        private void OnSampleRateChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        public class Factory : IBuildsDeviceControlComponent
        {
            /// <summary>
            /// Built through the explicit interface only. The FunctionId carries the name
            /// "DeviceSampleRate" with the caller's regularity and index, so each slot gets its own
            /// id.
            /// </summary>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                return new DeviceSampleRateAssignerFunction(new FunctionId("DeviceSampleRate", regularity, index, 0));
            }
        }
    }
}
