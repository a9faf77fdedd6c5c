/*
 * Base for output-only functions that show a value read from a Dante device driver. Assigning
 * DeviceDriver calls HandleDeviceChanged, whose base form runs Refresh. Refresh recomputes the
 * validity flag from CanGenerateOutput and calls RefreshDisplays only when output is valid.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    public abstract class DeviceStatusAssignerFunction : OutputOnlyAssignerFunction, IDeviceControlComponent
    {
        private DanteDeviceDriver deviceDriver;

        protected DeviceStatusAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null)
            : base(functionId, displayAs, initialValue)
        {
            // Runs the virtual CanGenerateOutput before any subclass constructor body, so
            // overrides must cope with a null driver and unset fields.
            UpdateOutputValidity();
        }

        protected bool LastOutputValidityAsBool { get; private set; }
        protected virtual bool CanGenerateOutput => deviceDriver != null;

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                if (value == deviceDriver)
                    return;
                var previous = deviceDriver;
                // A driver that is not a DanteDeviceDriver is stored as null, so the function acts
                // as detached and the getter then returns null.
                deviceDriver = value as DanteDeviceDriver;
                HandleDeviceChanged(previous);
            }
        }

        protected DanteDeviceDriver DanteDeviceDriver => deviceDriver;

        protected virtual void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            Refresh();
        }

        protected virtual void Refresh()
        {
            UpdateOutputValidity();
            if (CanGenerateOutput)
                RefreshDisplays();
        }

        protected abstract void RefreshDisplays();

        private void UpdateOutputValidity()
        {
            LastOutputValidityAsBool = CanGenerateOutput;
            var validity = LastOutputValidityAsBool ? OutputValidity.OutputValid : OutputValidity.OutputInvalid;
            SetOutputValidity(validity, true);
        }
    }
}
