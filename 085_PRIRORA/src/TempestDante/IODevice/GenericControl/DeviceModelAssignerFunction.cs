/*
 * Shows a device's Dante model name as text. RefreshDisplays reads ModelName through
 * DisconnectAddin and sends it only when the result is non-null. A null result leaves the current
 * display unchanged, and that display starts as empty text.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using DanteFacade.ConMon;
using PRIRORA.IODevice.GenericControl;
using PRIRORA;

namespace TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Returns the model on the Dante network.
    /// </summary>
    internal sealed class DeviceModelAssignerFunction : TreeNodeLayout
    {
        public DeviceModelAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.Text, emptyText)
        {
        }

        /// <summary>
        /// Static, so it is already set when the constructor passes it to the base as the initial
        /// display value.
        /// </summary>
        private static readonly TextValueEventArgs emptyText = new TextValueEventArgs(string.Empty);

        protected override void RefreshDisplays()
        {
            string str = GetModelName();

            if (str != null)
            {
                SendToDisplays(new TextValueEventArgs(str));
            }
        }

        /// <summary>
        ///     Checks the status of the device iterant.
        /// </summary>
        private string GetModelName()
        {
            return DisconnectAddin<string>(status => status.ModelName);
        }

        /// <summary>
        /// Returns an instance of device model class.
        /// </summary>
        public class Builder : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                // Every instance gets the "DeviceModel" name with sub-index 0; only regularity and
                // index vary.
                return new DeviceModelAssignerFunction(new FunctionId("DeviceModel", regularity, index, 0));
            }
        }
    }
}
